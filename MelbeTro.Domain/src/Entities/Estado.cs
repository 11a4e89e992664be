using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Helpers;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// State entity. Only the country id and the abbreviation are validated. The other fields take
    /// any value, including null.
    /// </summary>
    [DataContract]
    public class Estado : EntidadeSincro
    {
        [DataMember]
        public int est_id { get; set; }

        [DataMember]
        public int pse_id { get; private set; }

        [DataMember]
        public string est_descricao { get; private set; }

        [DataMember]
        public string est_sigla { get; private set; }

        [DataMember]
        public bool est_status { get; private set; }

        [DataMember]
        public string est_codigocno { get; private set; }

        [DataMember]
        public int? est_relacaoicms { get; private set; }

        [DataMember]
        public string est_siglanfeexterior { get; private set; }

        [DataMember]
        public string est_formatotelefone { get; private set; }

        /// <summary>
        /// Nullable, so an unset value is different from zero.
        /// </summary>
        [DataMember]
        public decimal? est_valornfcesemconsumidor { get; private set; }

        [DataMember]
        public int? est_prazocancelamentonfe { get; private set; }

        /// <summary>
        /// Unlike the NF-e deadline above, this field has no DataMember and is not serialized.
        /// </summary>
        public int? est_prazocancelamentonfce { get; private set; }

        /// <summary>
        /// These four CSRT fields have no setter in this class and are not data members, so they
        /// are filled only by the persistence mapping.
        /// </summary>
        public string est_idcsrt { get; private set; }
        public string est_codigocsrt { get; private set; }
        public string est_idcsrthom { get; private set; }
        public string est_codigocsrthom { get; private set; }


        //Referências
        public virtual Pais Pais { get; set; }

        public virtual ICollection<Cidade> Cidades { get; set; }

        public virtual ICollection<EstadoAliquota> EstadoAliquota { get; set; }

        public virtual ICollection<PercursoMdfe> PercursoMdfe { get; set; }

        public virtual ICollection<CtePercurso> CtePercurso { get; set; }
        
        //Mapeamentos entity
        protected Estado() { }

        //Método Construtor
        public Estado(int codigoPaisEstado, string descricaoEstado, string siglaEstado, bool statusEstado, string codigoCnoEstado, int? relacaoIcmsEstado, string siglaNfeExteriorEstado, string formatoTelefoneEstado)
        {
            SetPse_Id(codigoPaisEstado);
            SetEst_Descricao(descricaoEstado);
            SetEst_Sigla(siglaEstado);
            SetEst_Status(statusEstado);
            SetEst_CodigoCno(codigoCnoEstado);
            SetEst_RelacaoIcms(relacaoIcmsEstado);
            SetEst_SiglaNfeExterior(siglaNfeExteriorEstado);
            SetEst_FormatoTelefone(formatoTelefoneEstado);
        }

        /// <summary>
        /// Método para Atribuir o código do pais.
        /// </summary>
        /// <remarks>
        /// Data: 30/08/2012 
        /// </remarks>
        public void SetPse_Id(int codigoPaisEstado)
        {
            // The country is required. An invalid id throws before any other field is set.
            Guard.ParaIdValido(codigoPaisEstado, "O código do país não foi informado!");
            this.pse_id = codigoPaisEstado;
        }

        /// <summary>
        /// Método para Atribuir uma descrição do Estado.
        /// </summary>
        /// <remarks>
        /// Data: 30/08/2012 
        /// </remarks>        
        public void SetEst_Descricao(string descricaoEstado)
        {
            // No guard here, so a state may have a null or empty description.
            this.est_descricao = descricaoEstado;
        }

        /// <summary>
        /// Método para Atribuir uma Sigla para Estado.
        /// </summary>
        /// <remarks>
        /// Data: 30/08/2012 
        /// </remarks>
        public void SetEst_Sigla(string siglaEstado)
        {
            // A null or blank check runs first, so the length check below only ever sees text.
            Guard.ParaNullOuEmBranco(siglaEstado, "A sigla referente ao estado não foi informada!");
            // Enforces the two-character abbreviation, for example "SP". Longer or shorter values
            // are rejected.
            Guard.ValidarTamanhoString(siglaEstado, 2, "A sigla referente ao estado está incorreta!");
            this.est_sigla = siglaEstado;
        }

        /// <summary>
        /// Método para indicar que o Estado está ativo ou não.
        /// </summary>
        /// <remarks>
        /// Data: 30/08/2012 
        /// </remarks>
        public void SetEst_Status(bool statusEstado)
        {
            this.est_status = statusEstado;
        }

        /// <summary>
        /// Método para Atribuir o código utilizado para termo de ajuste do Confaz.
        /// </summary>
        /// <remarks>
        /// Data: 30/08/2012 
        /// </remarks>
        public void SetEst_CodigoCno(string codigoCnoEstado)
        {
            this.est_codigocno = codigoCnoEstado;
        }


        /// <summary>
        /// Método para Atribuir o código para relação do Icms.
        /// </summary>
        /// <remarks>
        /// Data: 30/08/2012 
        /// </remarks>
        public void SetEst_RelacaoIcms(int? relacaoIcmsEstado)
        {
            this.est_relacaoicms = relacaoIcmsEstado;
        }

        /// <summary>
        /// Método para setar a sigla no formato NFe de exportação.
        /// </summary>
        /// <remarks>
        /// Data: 17/09/2014 
        /// </remarks>
        public void SetEst_SiglaNfeExterior(string siglaNfeExteriorEstado)
        {
            this.est_siglanfeexterior = siglaNfeExteriorEstado;
        }

        /// <summary>
        /// Método para setar o formato do telefone
        /// </summary>
        /// <remarks>
        /// Data: 17/09/2014 
        /// </remarks>
        public void SetEst_FormatoTelefone(string formatoTelefoneEstado)
        {
            this.est_formatotelefone = formatoTelefoneEstado;
        }
    }
}
