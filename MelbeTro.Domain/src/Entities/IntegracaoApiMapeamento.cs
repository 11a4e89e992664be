/*
 * Pairs a string iam_idexterno with a nullable long iam_idinterno for one entity type under one
 * IntegracaoApi, together with the last sync date and the hash of the last send.
 */
namespace MelbeTro.Domain.Entities;

using System;
using System.Runtime.Serialization;

[DataContract]
public class IntegracaoApiMapeamento
{
    [DataMember]
    public long iam_id { get; set; }
    [DataMember]
    public long int_id { get; set; }
    [DataMember]
    public int iam_tipoentidade { get; set; }
    [DataMember]
    public string iam_idexterno { get; set; }
    [DataMember]
    public long? iam_idinterno { get; set; }
    [DataMember]
    public DateTime? iam_datasincro { get; set; }
    [DataMember]
    public string iam_hashultimoenvio { get; set; }

    public virtual IntegracaoApi IntegracaoApi { get; set; } = null!;

    public IntegracaoApiMapeamento()
    {
    }
}
