/*
 * Links one IndicadorOperacaoIbsCbs, through its int cip_id, to a cor_nbs and cor_codigosvlc116
 * code pair, and holds a collection of Produto.
 */
namespace MelbeTro.Domain.Entities;

using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Domain.ValueObjects;

[DataContract]
public class CorrelacaoIndOperNbsIbsCbs
{
    [DataMember]
    public long cor_id { get; set; }
    [DataMember]
    public int cip_id { get; private set; }
    [DataMember]
    public string cor_nbs { get; private set; } = default!;
    [DataMember]
    public string cor_codigosvlc116 { get; private set; } = default!;

    public virtual IndicadorOperacaoIbsCbs IndicadorOperacaoIbsCbs { get; set; } = default!;
    public virtual ICollection<Produto> Produtos { get; set; } = default!;

    /// <summary>
    /// Protected, so outside code can't create one directly.
    /// </summary>
    protected CorrelacaoIndOperNbsIbsCbs() { }
}
