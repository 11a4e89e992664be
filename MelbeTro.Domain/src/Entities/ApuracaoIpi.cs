/*
 * Stores one ApuracaoIpi row: a loc_id, a start and end date, and seven nullable decimal amounts.
 * Every scalar setter is private and the class has no methods, so outside code can read these
 * values but only a serializer or reflection fills them.
 */
namespace MelbeTro.Domain.Entities;

using MelbeTro.Domain.ValueObjects;
using System;
using System.Runtime.Serialization;

[DataContract]
public class ApuracaoIpi
{
    [DataMember]
    public int ipi_id { get; private set; }
    [DataMember]
    public long loc_id { get; private set; }
    [DataMember]
    public DateTime ipi_datainicioapuracao { get; private set; }
    [DataMember]
    public DateTime ipi_datafinalapuracao { get; private set; }
    /// <summary>
    /// Null here means no value was supplied, which is not the same as zero.
    /// </summary>
    [DataMember]
    public decimal? ipi_valordebito { get; private set; }
    [DataMember]
    public decimal? ipi_valorcredito { get; private set; }
    [DataMember]
    public decimal? ipi_valoroutrosdebito { get; private set; }
    [DataMember]
    public decimal? ipi_valoroutroscredito { get; private set; }
    [DataMember]
    public decimal? ipi_saldocredoranterior { get; private set; }
    [DataMember]
    public decimal? ipi_saldocredorrecolher { get; private set; }
    [DataMember]
    public decimal? ipi_saldodevedorrecolher { get; private set; }

    public virtual Local Local { get; set; } = null!;
}
