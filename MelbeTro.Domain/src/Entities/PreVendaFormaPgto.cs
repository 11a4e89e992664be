/*
 * Records one payment line of a PreVenda: a FormaPagamento through fpg_id, an optional
 * CondicaoPagamento through cpg_id, an amount in prf_valor and its PreVendaParcela rows; all
 * properties are public-set, so any caller can change them.
 */
using MelbeTro.Domain.Entities;
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.Entities
{
    [System.Runtime.Serialization.DataContract]
    public class PreVendaFormaPgto : EntidadeSincro
    {
        [System.Runtime.Serialization.DataMember]
        public long prf_id { get; set; }

        [System.Runtime.Serialization.DataMember]
        public long pre_id { get; set; }

        [System.Runtime.Serialization.DataMember]
        public long fpg_id { get; set; }

        /// <summary>
        /// Nullable, so a line may have no CondicaoPagamento.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public Nullable<long> cpg_id { get; set; }

        [System.Runtime.Serialization.DataMember]
        public decimal prf_valor { get; set; }

        public virtual CondicaoPagamento CondicaoPagamento { get; set; }

        public virtual FormaPagamento FormaPagamento { get; set; }

        public virtual PreVenda PreVenda { get; set; }

        public virtual ICollection<PreVendaParcela> PreVendaParcela { get; set; }
    }
}
