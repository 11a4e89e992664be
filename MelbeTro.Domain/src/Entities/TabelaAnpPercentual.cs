/*
 * Holds one dated ICMS ad rem value for a TabelaAnp row; ape_datafinal may be null while
 * ape_datainicial is required. There is only a protected constructor, and the dates and the value
 * have private setters.
 */
using MelbeTro.Helpers;
using System;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class TabelaAnpPercentual : EntidadeSincro
    {
        [DataMember]
        public long ape_id { get; set; }
        [DataMember]
        public int anp_id { get; set; }
        [DataMember]
        public DateTime ape_datainicial { get; private set; }
        [DataMember]
        public DateTime? ape_datafinal { get; private set; }
        [DataMember]
        public decimal ape_adremicms { get; private set; }
        public virtual TabelaAnp TabelaAnp { get; set; }

        protected TabelaAnpPercentual() { }
    }
}
