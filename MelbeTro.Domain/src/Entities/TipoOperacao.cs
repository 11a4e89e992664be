/*
 * Models an operation type with a description, an active flag, an NF-e purpose stored as an
 * integer, and an entry/exit indicator restricted to 0 or 1. It is referenced by ParametroOperacao
 * and OperacaoFiscal. The constructor casts the FinalidadeNfe enum before calling the setter, so
 * the setter itself takes and stores any integer.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class TipoOperacao : EntidadeSincro
    {
        [DataMember]
        public int tip_id { get; set; }
        [DataMember]
        public string tip_descricao { get; private set; }
        [DataMember]
        public bool tip_ativo { get; private set; }
        [DataMember]
        public int tip_finalidadenfe { get; private set; }
        [DataMember]
        public int tip_entradasaida { get; private set; }
        
        public virtual ICollection<ParametroOperacao> ParametrosOperacoes { get; set; }
        public virtual ICollection<OperacaoFiscal> OperacoesFiscais { get; set; }

        protected TipoOperacao() { }
        public TipoOperacao(string descricao, bool ativo, FinalidadeNfe finalidadeNfe, int tipoEntradaSaida)
        {
            SetTip_Descricao(descricao);
            SetTip_Ativo(ativo);
            // The cast happens here, so a caller using SetTip_finalidadenfe directly can store an
            // integer that matches no FinalidadeNfe member.
            SetTip_finalidadenfe((int)finalidadeNfe);
            SetTip_EntradaSaida(tipoEntradaSaida);
        }
        public void SetTip_Descricao(string descricao)
        {
            Guard.ParaNullOuEmBranco(descricao, "A descrição do tipo de operação está inválida!");
            tip_descricao = descricao;
        }
        public void SetTip_Ativo(bool ativo)
        {
            tip_ativo = ativo;
        }
        public void SetTip_finalidadenfe(int finalidadeNfe)
        {
            tip_finalidadenfe = finalidadeNfe;
        }
        public void SetTip_EntradaSaida(int tipoEntradaSaida)
        {
            // The bounds 0 and 1 match the message's 0 - Entrada and 1 - Saída.
            Guard.ValidarValoresEntre(tipoEntradaSaida, 0, 1, "Informe o Tipo de Operação: 0 - Entrada ou 1 - Saída");
            tip_entradasaida = tipoEntradaSaida;
        }

    }
}
