/*
 * Defines two contract records. ContratoServicoItemValor is a dated quantity and unit price for
 * one cti_id, with an optional csr_id of the same name and type as the key of
 * ContratoServicoReajuste. ContratoServicoReajuste ties a percentage and reference, application
 * and entry dates to a ContratoServico, and optionally to an Indexador and a Usuario. It also
 * holds the collection of item values linked to it.
 */
using MelbeTro.Domain.Enuns;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    // ── ContratoServicoItemValor ────────────────────────────────────────
    public class ContratoServicoItemValor
    {
        [DataMember]
        public long civ_id { get; private set; }
        [DataMember]
        public long cti_id { get; private set; }
        [DataMember]
        public DateTime civ_datainicio { get; private set; }
        /// <summary>
        /// Nullable while civ_datainicio is not, so a value can carry a start date with no end
        /// date.
        /// </summary>
        [DataMember]
        public DateTime? civ_datafim { get; private set; }
        [DataMember]
        public decimal civ_qtde { get; private set; }
        [DataMember]
        public decimal civ_valorunitario { get; private set; }
        [DataMember]
        public decimal? civ_percentualdesconto { get; private set; }
        [DataMember]
        public long? csr_id { get; private set; }

        public virtual ContratoServicoItem ContratoItem { get; set; } = null!;
    }

    // ── ContratoServicoReajuste ─────────────────────────────────────────
    public class ContratoServicoReajuste
    {
        public long csr_id { get; set; }
        public long cts_id { get; set; }
        public long? idf_id { get; set; }
        public TipoReajuste csr_tipo { get; set; }
        public decimal csr_percentual { get; set; }
        public DateTime csr_datareferencia { get; set; }
        public DateTime csr_dataaplicacao { get; set; }
        public DateTime csr_datalancamento { get; set; }
        public long? usu_id { get; set; }
        public string csr_observacao { get; set; } = null!;

        public virtual ContratoServico ContratoServico { get; set; } = null!;
        public virtual Indexador? Indexador { get; set; }
        public virtual Usuario? Usuario { get; set; }
        public virtual ICollection<ContratoServicoItemValor>? ContratoServicoItemValor { get; set; }

        /// <summary>
        /// Protected, so outside code can't construct a reajuste directly, even though every
        /// property has a public setter.
        /// </summary>
        protected ContratoServicoReajuste() { }
    }
}
