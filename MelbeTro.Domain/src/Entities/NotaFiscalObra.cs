/*
 * Holds optional work-site details for one NotaFiscal by ntf_id: several identifier strings, a CEP
 * value object and the parts of an address.
 */
using System.Runtime.Serialization;
using MelbeTro.Domain.ValueObjects;

namespace MelbeTro.Domain.Entities
{
    // ── NotaFiscalObra ──────────────────────────────────────────────────────
    [DataContract]
    public class NotaFiscalObra
    {
        [DataMember]
        public long ntf_id { get; set; }
        [DataMember]
        public string? nfo_cobra { get; set; }
        [DataMember]
        public string? nfo_inscimobfisc { get; set; }
        [DataMember]
        public string? nfo_ccib { get; set; }
        /// <summary>
        /// A nullable CEP value object, and every other identifier or address field is a nullable
        /// string, so any subset may be missing.
        /// </summary>
        [DataMember]
        public CEP? nfo_cep { get; set; }
        [DataMember]
        public string? nfo_logradouro { get; set; }
        [DataMember]
        public string? nfo_numero { get; set; }
        [DataMember]
        public string? nfo_complemento { get; set; }
        [DataMember]
        public string? nfo_bairro { get; set; }

        public virtual NotaFiscal NotaFiscal { get; set; } = null!;

        public NotaFiscalObra() { }
    }
}
