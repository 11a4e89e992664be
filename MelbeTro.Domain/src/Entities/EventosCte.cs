/*
 * Records one event for a Cte with a type code, text, a sequence int, send and processing times
 * and a protocol. Every field except evc_id has a private setter, and no method here assigns them.
 * The Cte navigation has no DataMember and is not serialized.
 */
using MelbeTro.Helpers;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class EventosCte
    {
        [DataMember]
        public long evc_id { get; set; }
        [DataMember]
        public long cte_id { get; private set; }
        [DataMember]
        public int evc_tipoevento { get; private set; }
        [DataMember]
        public string evc_texto { get; private set; }
        [DataMember]
        public int evc_sequencia { get; private set; }
        /// <summary>
        /// Both times are non-nullable DateTime, so an event never filled in reads
        /// DateTime.MinValue for each.
        /// </summary>
        [DataMember]
        public DateTime evc_dataenvio { get; private set; }
        [DataMember]
        public DateTime evc_dataprocessamento { get; private set; }
        [DataMember]
        public string evc_protocolo { get; private set; }

        //Virtual
        public virtual Cte Cte { get; set; }
        protected EventosCte() { }
    }
}
