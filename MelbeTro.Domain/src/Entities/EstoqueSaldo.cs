/*
 * Keeps one stock balance for a loc_id and pro_id, optionally narrowed by aes_id, ses_id and
 * prg_id. Alongside the key it holds the quantity, the reserved quantity, several nullable cost
 * figures, and the date and id of the last movement. It derives from EntidadeSincro, and every
 * field has a public setter.
 */
namespace MelbeTro.Domain.Entities;

using System;
using System.Runtime.Serialization;
using MelbeTro.Domain.ValueObjects;

[DataContract]
public class EstoqueSaldo : EntidadeSincro
{
    public long ess_id { get; set; }
    public long loc_id { get; set; }
    public long? aes_id { get; set; }
    public long pro_id { get; set; }
    public long? ses_id { get; set; }
    public long? prg_id { get; set; }
    public decimal ess_qtde { get; set; }
    public decimal ess_qtdereservada { get; set; }
    /// <summary>
    /// The costs are nullable, so an unknown cost stays null rather than reading as zero.
    /// </summary>
    public decimal? ess_valorcustomedio { get; set; }
    public decimal? ess_custoultimacompra { get; set; }
    public decimal? ess_custocomicms { get; set; }
    public decimal? ess_custosemicms { get; set; }
    public DateTime? ess_dataultimamovimentacao { get; set; }
    public long? ess_idultimomovimento { get; set; }
    public DateTime ess_datainclusao { get; set; }

    public virtual ArmazemEstoque ArmazemEstoque { get; set; } = default!;
    public virtual Local Local { get; set; } = default!;
    public virtual ProdutoGrade ProdutoGrade { get; set; } = default!;
    public virtual Produto Produto { get; set; } = default!;
    public virtual SetorEstoque SetorEstoque { get; set; } = default!;
}
