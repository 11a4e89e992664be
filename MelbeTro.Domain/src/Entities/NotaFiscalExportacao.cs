/*
 * Adds three text fields to one NotaFiscal, keyed by ntf_id, which is its only id.
 */
using MelbeTro.Helpers;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    [DataContract]
    public class NotaFiscalExportacao
    {
        [DataMember]
        public long ntf_id { get; set; }
        [DataMember]
        public string nte_ufsaidapais { get; private set; }
        [DataMember]
        public string nte_localexporta { get; private set; }
        [DataMember]
        public string nte_localdespacho { get; private set; }

        //Virtual
        public virtual NotaFiscal NotaFiscal { get; set; }

        /// <summary>
        /// Public, yet the three strings have private setters, so an instance made here keeps them
        /// null; only ntf_id and the navigation can be set from outside.
        /// </summary>
        public NotaFiscalExportacao() { }
    }
}
