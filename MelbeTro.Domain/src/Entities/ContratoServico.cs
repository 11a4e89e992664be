/*
 * Holds a service contract header for one loc_id and pes_id: status, number, billing and due days,
 * start and optional end dates, periodicity, and optional payment, seller and contract-type links.
 * ContratoServicoReajuste and FaturaContrato each carry a cts_id and a ContratoServico reference
 * back to it. This class lists them, along with items and history, in collections that are not
 * marked DataMember. DataContractSerializer therefore writes only the scalar fields.
 */
using MelbeTro.Domain.Enuns;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    // ── ContratoServico (Cabeçalho) ─────────────────────────────────────
    [DataContract]
    public class ContratoServico
    {
        /// <summary>
        /// Unlike most scalars here, cts_id, tpc_id and ven_id have public setters, so outside code
        /// may assign them directly.
        /// </summary>
        [DataMember]
        public long cts_id { get; set; }
        [DataMember]
        public long loc_id { get; private set; }
        [DataMember]
        public long pes_id { get; private set; }
        [DataMember]
        public long? tpc_id { get; set; }
        [DataMember]
        public long? fpg_id { get; private set; }
        [DataMember]
        public long? cpg_id { get; private set; }
        [DataMember]
        public long? ven_id { get; set; }
        [DataMember]
        public StatusContrato cts_status { get; private set; }
        [DataMember]
        public long cts_numero { get; private set; }
        /// <summary>
        /// Plain ints with no range check, so nothing here keeps cts_diafaturamento or
        /// cts_diavencimento within the days of a month.
        /// </summary>
        [DataMember]
        public int cts_diafaturamento { get; private set; }
        [DataMember]
        public int cts_diavencimento { get; private set; }
        [DataMember]
        public DateTime cts_datainicio { get; private set; }
        [DataMember]
        public DateTime? cts_datafim { get; private set; }
        [DataMember]
        public DateTime cts_datalancamento { get; private set; }
        [DataMember]
        public string? cts_observacao { get; private set; }
        [DataMember]
        public int cts_periodicidade { get; private set; }

        public virtual Local Local { get; set; } = null!;
        public virtual Pessoa Pessoa { get; set; } = null!;
        public virtual Vendedor? Vendedor { get; set; }
        public virtual TipoContrato? TipoContrato { get; set; }
        public virtual FormaPagamento? FormaPagamento { get; set; }
        public virtual CondicaoPagamento? CondicaoPagamento { get; set; }
        /// <summary>
        /// These collections are nullable and have no initializer, so they are null rather than
        /// empty until assigned; check before iterating.
        /// </summary>
        public virtual ICollection<ContratoServicoItem>? ContratoServicoItem { get; set; }
        public virtual ICollection<ContratoServicoReajuste>? ContratoServicoReajuste { get; set; }
        public virtual ICollection<ContratoServicoHistorico>? ContratoServicoHistorico { get; set; }
        public virtual ICollection<FaturaContrato>? FaturaContrato { get; set; }

        protected ContratoServico() { }
    }
}
