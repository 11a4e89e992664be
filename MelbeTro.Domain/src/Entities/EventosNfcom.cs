/*
 * Records one event for the evn_chavenfcom key: a type code, text, sequence number, send date,
 * optional processing date and protocol string, optionally tied to a NotaFiscal by ntf_id.
 */
namespace MelbeTro.Domain.Entities;

using System;
using System.Runtime.Serialization;

[DataContract]
public class EventosNfcom
{
    [DataMember]
    public long evn_id { get; set; }
    [DataMember]
    public long? ntf_id { get; set; }
    [DataMember]
    public string evn_chavenfcom { get; set; }
    [DataMember]
    public int evn_tipoevento { get; set; }
    [DataMember]
    public string evn_texto { get; set; }
    [DataMember]
    public int evn_sequencia { get; set; }
    [DataMember]
    public DateTime evn_dataenvio { get; set; }
    /// <summary>
    /// Nullable, so an event can be stored with a send date before any processing date exists.
    /// </summary>
    [DataMember]
    public DateTime? evn_dataprocessamento { get; set; }
    [DataMember]
    public string evn_protocolo { get; set; }

    public virtual NotaFiscal notafiscal { get; set; } = null!;

    public EventosNfcom()
    {
    }
}
