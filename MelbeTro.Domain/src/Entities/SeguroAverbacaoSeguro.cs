/*
 * Detail row under a SeguroAverbacao (avb_id), with an optional apl_id. It keeps text copies of
 * the insurer CNPJ, insurer name and policy number alongside an averbacao number, movement and
 * avs_tipoddr codes, an amount and a ramo code.
 */
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class SeguroAverbacaoSeguro
    {
        #region Propriedades
        public long avs_id { get; set; }

        public long avb_id { get; set; }

        public long? apl_id { get; set; }

        public string avs_numeroaverbacao { get; set; }

        /// <summary>
        /// These insurer and policy fields are separate strings, so their values can differ from
        /// the linked SeguroApolice and its Seguradora.
        /// </summary>
        public string avs_cnpjseguradora { get; set; }

        public string avs_nomeseguradora { get; set; }

        public string avs_numeroapolice { get; set; }

        public int? avs_tipomovimento { get; set; }

        public int? avs_tipoddr { get; set; }

        public decimal? avs_valoraverbado { get; set; }

        public int? avs_ramo { get; set; }

        #endregion Propriedades

        #region Navigations

        /// <summary>
        /// Both navigations are lower-case and match avb_id and apl_id.
        /// </summary>
        public virtual SeguroAverbacao seguroaverbacao { get; set; }

        public virtual SeguroApolice seguroapolice { get; set; }

        #endregion Navigations

        #region Construtor
        /// <summary>
        /// Construtor para uso do NHibernate.
        /// </summary>
        public SeguroAverbacaoSeguro()
        {

        }
        #endregion Construtor

    }
}
