/*
 * Records one movement of a ProdutoSerial (prs_id) at a Local on a given date, with an integer
 * type code, an observation and optional links to a NotaFiscalItem (nfi_id) or a PedidoItem
 * (pdi_id). Except for psm_id, every scalar has a private setter, although the constructor is
 * public.
 */
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ProdutoSerialMovimento  : EntidadeSincro
    {

        #region Propriedades
        [DataMember]
        public long psm_id { get; set; }

        [DataMember]
        public long prs_id { get; private set; }

        [DataMember]
        public long loc_id { get; private set; }

        /// <summary>
        /// Both references are nullable, and nothing here requires exactly one of them to be set.
        /// </summary>
        [DataMember]
        public long? nfi_id { get; private set; }

        [DataMember]
        public long? pdi_id { get; private set; }

        [DataMember]
        public int psm_tipomovimento { get; private set; }

        [DataMember]
        public DateTime psm_datamovimento { get; private set; }

        [DataMember]
        public string psm_observacao { get; private set; }

        #endregion Propriedades

        #region Navigations
        public virtual ProdutoSerial ProdutoSerial { get; set; }

        public virtual Local Local { get; set; }
        public virtual NotaFiscalItem NotaFiscalItem { get; set; }
        public virtual PedidoItem PedidoItem { get; set; }
        #endregion Navigations

        #region Construtor
        /// <summary>
        /// Construtor para uso do NHibernate.
        /// </summary>
        public ProdutoSerialMovimento()
        {
        }
        #endregion Construtor
    }
}
