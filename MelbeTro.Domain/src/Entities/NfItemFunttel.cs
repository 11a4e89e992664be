/*
 * Defines two per-item tax records, NfItemFunttel and NfItemFust, with the same shape: an nfi_id
 * with its NotaFiscalItem, a base amount, a percentage and a value.
 */
using System.Runtime.Serialization;
using MelbeTro.Domain.ValueObjects;

namespace MelbeTro.Domain.Entities
{
    // ── NfItemFunttel ───────────────────────────────────────────────────────
    [DataContract]
    public class NfItemFunttel
    {
        [DataMember]
        public long nfi_id { get; set; }
        [DataMember]
        public decimal nfn_valorbc { get; set; }
        [DataMember]
        public decimal nfn_percfunttel { get; set; }
        /// <summary>
        /// Stored as given; neither class computes this amount from the base and percentage or
        /// checks that they agree.
        /// </summary>
        [DataMember]
        public decimal nfn_valorfunttel { get; set; }

        public virtual NotaFiscalItem NotaFiscalItem { get; set; } = null!;

        protected NfItemFunttel() { }
    }

    // ── NfItemFust ──────────────────────────────────────────────────────────
    [DataContract]
    public class NfItemFust
    {
        [DataMember]
        public long nfi_id { get; set; }
        [DataMember]
        public decimal nfu_valorbc { get; set; }
        [DataMember]
        public decimal nfu_percfust { get; set; }
        [DataMember]
        public decimal nfu_valorfust { get; set; }

        public virtual NotaFiscalItem NotaFiscalItem { get; set; } = null!;

        /// <summary>
        /// Protected, like the one in NfItemFunttel, so outside code instantiates neither record
        /// directly.
        /// </summary>
        protected NfItemFust() { }
    }
}
