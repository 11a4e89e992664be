/*
 * Holds a numeric code with a description and a classification, plus the collection of
 * OcorrenciaCheque rows that refer to it. The constructor applies each value through its setter,
 * so the id and description guards run at creation. The classification is stored without any
 * check.
 */
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
    

namespace MelbeTro.Domain.Entities
{

    [DataContract]
    public class CodigoDevolucaoCheque : EntidadeSincro
    {
        /// <summary>
        /// This key has a private setter and comes from the caller through the constructor. It is
        /// not assigned afterwards as the public-setter ids in this document are.
        /// </summary>
        [DataMember]
        public Int32 cmc_id { get; private set; }
        [DataMember]
        public String cmc_descricao { get; private set; }
        [DataMember]
        public String cmc_classificacao { get; private set; }
        public virtual ICollection<OcorrenciaCheque> OcorrenciasCheques { get; set; }
        protected CodigoDevolucaoCheque() { }

        public CodigoDevolucaoCheque(Int32 codigo, String descricao, String classificacao)
        {
            this.SetCmc_Id(codigo);
            this.SetCmc_Descricao(descricao);
            this.SetCmc_Classificacao(classificacao);
        }
        public void SetCmc_Id(Int32 codigo) {
            Guard.ParaIdValido(codigo, "O código de devolução informádo é inválido!");
            this.cmc_id = codigo;
        }
        public void SetCmc_Descricao(String descricao)
        {
            Guard.ParaNullOuEmBrancoMensagemPadrao(descricao, "descrição");
            this.cmc_descricao = descricao;
        }
        public void SetCmc_Classificacao(String classificacao) {
            this.cmc_classificacao = classificacao;
        }
    }
}
