/*
 * Tracks one averbacao request for a document, which may be a NotaFiscal (ntf_id) or a
 * ManifestoDocFiscalEletronico (mdf_id), against an optional SeguroApolice and IntegracaoApi. It
 * stores the key, type and status codes, protocol, number, dates, return code, message, raw return
 * text and avb_homologacao flag. It also owns SeguroAverbacaoSeguro detail rows.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class SeguroAverbacao
    {

        #region Propriedades

        [DataMember]
        public long avb_id { get; set; }

        /// <summary>
        /// apl_id, ntf_id, mdf_id and int_id are all nullable. Nothing here requires any particular
        /// one of them to be set.
        /// </summary>
        [DataMember]
        public long? apl_id { get; set; }

        [DataMember]
        public long? ntf_id { get; set; }

        [DataMember]
        public long? mdf_id { get; set; }

        [DataMember]
        public string avb_chave { get; set; }

        /// <summary>
        /// avb_tipo and avb_status are plain ints with no enum in this class.
        /// </summary>
        [DataMember]
        public int avb_tipo { get; set; }

        [DataMember]
        public int avb_status { get; set; }

        [DataMember]
        public string avb_protocolo { get; set; }

        [DataMember]
        public DateTime? avb_dataprocessamento { get; set; }

        [DataMember]
        public string avb_mensagem { get; set; }

        [DataMember]
        public long? int_id { get; set; }

        [DataMember]
        public string avb_numeroaverbacao { get; set; }

        [DataMember]
        public DateTime? avb_dataaverbacao { get; set; }

        [DataMember]
        public string avb_codigoretorno { get; set; }

        [DataMember]
        public bool avb_homologacao { get; set; }

        /// <summary>
        /// avb_retorno is held apart from avb_mensagem and avb_codigoretorno, and nothing in this
        /// class parses it.
        /// </summary>
        [DataMember]
        public string avb_retorno { get; set; }

        #endregion Propriedades

        #region Navigations
        public virtual SeguroApolice SeguroApolice { get; set; }
        public virtual NotaFiscal NotaFiscal { get; set; }
        public virtual ManifestoDocFiscalEletronico ManifestoDocFiscalEletronico { get; set; }

        /// <summary>
        /// The lower-case navigation matches int_id. IntegracaoApi.SeguroAverbacao is its other
        /// side.
        /// </summary>
        public virtual IntegracaoApi integracaoapi { get; set; }

        public virtual ICollection<SeguroAverbacaoSeguro> SeguroAverbacaoSeguro { get; set; }


        #endregion Navigations

        #region Construtor
        /// <summary>
        /// Construtor para uso do NHibernate.
        /// </summary>
        public SeguroAverbacao()
        {
        }
        #endregion Construtor
    }
}
