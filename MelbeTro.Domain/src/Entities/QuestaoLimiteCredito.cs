/*
 * Models one question of a company's credit-limit questionnaire: its text, position, answer type
 * and possible answers. Every constructor argument passes through a guarded Set method. The
 * question id, order and answer type use Guard.ParaValorNegativo, while the company id uses
 * Guard.ParaIdValido. Clone returns a shallow copy.
 */
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class QuestaoLimiteCredito : EntidadeSincro, ICloneable
    {
        [DataMember]
        public long qlc_id { get; set; }
        [DataMember]
        public int emp_id { get; private set; }
        [DataMember]
        public string qlc_questao { get; private set; }
        [DataMember]
        public int qlc_ordem { get; private set; }
        [DataMember]
        public int qlc_tiporesposta { get; private set; }
        [DataMember]
        public virtual ICollection<RespostaLimiteCredito> RespostasLimiteCredito { get; set; }

        protected QuestaoLimiteCredito() { }

        public QuestaoLimiteCredito(long _qlc_id, int _emp_id, string _qlc_questao, int _qlc_ordem, TipoResposta _qlc_tiporesposta)
        {
            SetQlc_Id(_qlc_id);
            SetEmp_ID(_emp_id);
            SetQlc_questao(_qlc_questao);
            SetQlc_ordem(_qlc_ordem);
            SetQlc_tiporesposta(_qlc_tiporesposta);
        }

        public void SetEmp_ID(int codigoEmpresa)
        {
            Guard.ParaIdValido(codigoEmpresa, "O código referente ao ID da empresa está inválido!");
            emp_id = codigoEmpresa;
        }

        public void SetQlc_Id(long codigoEmpresa)
        {
            Guard.ParaValorNegativo(codigoEmpresa, "O código referente ao ID da questão está inválido!");
            qlc_id = codigoEmpresa;
        }

        public void SetQlc_questao(string questao)
        {
            Guard.ParaNullOuEmBranco(questao, "A Questão está inválida!");
            qlc_questao = questao;
        }

        public void SetQlc_ordem(int ordem)
        {
            Guard.ParaValorNegativo(ordem, "A ordem está inválido!");
            qlc_ordem = ordem;
        }
        public void SetQlc_tiporesposta(TipoResposta tipoResposta)
        {
            // The enum is cast to int before the guard, so the check applies to its numeric value,
            // and that same int is what gets stored.
            Guard.ParaValorNegativo((int)tipoResposta, "O tipo de resposta está inválido!");
            qlc_tiporesposta = (int)tipoResposta;
        }

        public object Clone()
        {
            // MemberwiseClone copies fields one by one, so the copy shares the same
            // RespostasLimiteCredito collection instance with the original; adding or removing
            // answers on one changes both.
            return MemberwiseClone();
        }
    }
}
