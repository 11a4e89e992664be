/*
 * Ties a clr_numerolote and clr_numerorps pair, a protocol, a receipt time and two link strings to
 * one NotaFiscal through ntf_id. Every property except clr_id has a private setter and no method
 * assigns them, so outside this class they are read-only.
 */
using MelbeTro.Helpers;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class ControleLoteRps
    {
        [DataMember]
        public long clr_id { get; set; }
        [DataMember]
        public long ntf_id { get; private set; }
        [DataMember]
        public long clr_numerorps { get; private set; }
        [DataMember]
        public long clr_numerolote { get; private set; }
        [DataMember]
        public string clr_protocolo { get; private set; }
        /// <summary>
        /// Non-nullable DateTime, so an instance never filled in reads DateTime.MinValue rather
        /// than null.
        /// </summary>
        [DataMember]
        public DateTime clr_datarecebimento { get; private set; }
        [DataMember]
        public string clr_linknfse { get; private set; }
        [DataMember]
        public string clr_chavedps { get; private set; }

        //Virtual
        public virtual NotaFiscal NotaFiscal { get; set; }
        protected ControleLoteRps() { }
    }
}
