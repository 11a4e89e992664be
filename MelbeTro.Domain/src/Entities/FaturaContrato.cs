/*
 * FaturaContrato is a header tied to one ContratoServico through cts_id. FaturaContratoItem holds
 * its lines, each tied back by fac_id, pointing to a ContratoServicoItem by cti_id and optionally
 * to a ContratoServicoItemValor by civ_id. Both classes have public setters and public
 * constructors, so callers build and fill them directly.
 */
using MelbeTro.Domain.Enuns;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelbeTro.Domain.Entities
{
    // ── FaturaContrato (Cabeçalho) ──────────────────────────────────────
    [DataContract]
    public class FaturaContrato
    {
        [DataMember]
        public long fac_id { get; set; }
        [DataMember]
        public long cts_id { get; set; }
        [DataMember]
        public DateTime fac_competencia { get; set; }
        [DataMember]
        public DateTime fac_datavencimento { get; set; }
        [DataMember]
        public DateTime? fac_dataemissao { get; set; }
        /// <summary>
        /// A plain int rather than an enum, so any value is accepted; nothing here restricts it to
        /// known statuses.
        /// </summary>
        [DataMember]
        public int fac_status { get; set; }
        [DataMember]
        public long? fpg_id { get; set; }
        [DataMember]
        public long? cpg_id { get; set; }
        /// <summary>
        /// Nullable, so a header can exist with no NotaFiscal linked.
        /// </summary>
        [DataMember]
        public long? ntf_id { get; set; }
        [DataMember]
        public string? fac_mensagemerro { get; set; }
        [DataMember]
        public string? fac_observacao { get; set; }
        [DataMember]
        public long? usu_id { get; set; }

        public virtual ContratoServico ContratoServico { get; set; } = null!;
        public virtual FormaPagamento? FormaPagamento { get; set; }
        public virtual CondicaoPagamento? CondicaoPagamento { get; set; }
        public virtual NotaFiscal? NotaFiscal { get; set; }
        public virtual ICollection<FaturaContratoItem>? FaturaContratoItem { get; set; }

        public FaturaContrato() { }
    }

    // ── FaturaContratoItem (Itens) ──────────────────────────────────────
    [DataContract]
    public class FaturaContratoItem
    {
        [DataMember]
        public long fci_id { get; set; }
        [DataMember]
        public long fac_id { get; set; }
        [DataMember]
        public long cti_id { get; set; }
        /// <summary>
        /// Optional link to a value row. When it is null, no ContratoServicoItemValor is
        /// referenced, while cti_id is non-nullable.
        /// </summary>
        [DataMember]
        public long? civ_id { get; set; }
        [DataMember]
        public decimal fci_qtde { get; set; }
        [DataMember]
        public decimal fci_valorunitario { get; set; }
        /// <summary>
        /// Nullable and stored as given; the class computes no total from quantity, unit price and
        /// discount.
        /// </summary>
        [DataMember]
        public decimal? fci_valordesconto { get; set; }

        public virtual FaturaContrato FaturaContrato { get; set; } = null!;
        public virtual ContratoServicoItem ContratoServicoItem { get; set; } = null!;
        public virtual ContratoServicoItemValor? ContratoServicoItemValor { get; set; }

        public FaturaContratoItem() { }
    }
}
