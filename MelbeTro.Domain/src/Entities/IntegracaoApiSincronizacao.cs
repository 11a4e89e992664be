/*
 * Tracks sync progress for one entity type under an IntegracaoApi: sync and processing dates, the
 * last processed id, a running flag, and the latest error with its date.
 */
namespace MelbeTro.Domain.Entities;

using System;
using System.Runtime.Serialization;

[DataContract]
public class IntegracaoApiSincronizacao
{
    [DataMember]
    public long ias_id { get; set; }
    [DataMember]
    public long int_id { get; set; }
    [DataMember]
    public int ias_tipoentidade { get; set; }
    [DataMember]
    public DateTime? ias_datasincronizacao { get; set; }
    [DataMember]
    public DateTime? ias_dataultimoprocessamento { get; set; }
    [DataMember]
    public string ias_ultimoidprocessado { get; set; }
    /// <summary>
    /// A plain bool; nothing in this class sets or clears it or guards concurrent use.
    /// </summary>
    [DataMember]
    public bool ias_emexecucao { get; set; }
    [DataMember]
    public string ias_erro { get; set; }
    [DataMember]
    public DateTime? ias_dataerro { get; set; }

    public virtual IntegracaoApi IntegracaoApi { get; set; } = null!;

    public IntegracaoApiSincronizacao()
    {
    }
}
