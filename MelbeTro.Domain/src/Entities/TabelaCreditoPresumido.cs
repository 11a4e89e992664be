/*
 * Describes one entry keyed by tcp_id: a description and tcp_leicomplementar, five boolean
 * indicators, the tcp_aliqibs and tcp_aliqcbs rates and an optional validity window; all but
 * tcp_id are private-set and the constructor is protected.
 */
using MelbeTro.Helpers;
using System;

namespace MelbeTro.Domain.Entities
{
    [System.Runtime.Serialization.DataContract]
    public class TabelaCreditoPresumido : EntidadeSincro
    {
        [System.Runtime.Serialization.DataMember]
        public int tcp_id { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string tcp_descricao { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public string tcp_leicomplementar { get; private set; }

        /// <summary>
        /// These bool flags are non-nullable, so an unset flag reads as false rather than as
        /// unknown.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public bool tcp_aproprianf { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public bool tcp_apropriaevento { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public bool tcp_deduzcredpresumido { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public bool tcp_indcredprescbs { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public bool tcp_indcredpresibs { get; private set; }

        /// <summary>
        /// tcp_aliqibs is decimal? while tcp_aliqcbs is not: a missing IBS rate stays null, a
        /// missing CBS rate reads as 0.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public decimal? tcp_aliqibs { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public decimal tcp_aliqcbs { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public DateTime? tcp_datainicialvigencia { get; private set; }

        [System.Runtime.Serialization.DataMember]
        public DateTime? tcp_datafinalvigencia { get; private set; }

        protected TabelaCreditoPresumido()
        {
            
        }
    }
}
