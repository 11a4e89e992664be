/*
 * Holds one indicator row, keyed by the int cip_id, with a code, an operation type and a
 * characteristic. It lists the CorrelacaoIndOperNbsIbsCbs rows that carry the same cip_id.
 */
namespace MelbeTro.Domain.Entities;

using System.Collections.Generic;
using System.Runtime.Serialization;
using MelbeTro.Domain.ValueObjects;

[DataContract]
public class IndicadorOperacaoIbsCbs
{
    [DataMember]
    public int cip_id { get; set; }
    [DataMember]
    public string cip_codigo { get; private set; } = default!;
    [DataMember]
    public string cip_tipooperacao { get; private set; } = default!;
    [DataMember]
    public string cip_caracteristica { get; private set; } = default!;

    public virtual ICollection<CorrelacaoIndOperNbsIbsCbs> CorrelacaoIndOperNbsIbsCbs { get; set; } = default!;

    protected IndicadorOperacaoIbsCbs() { }
}
