/*
 * Holds one insurance entry for a Cte: a cse_responsavel int, insurer name and policy number
 * strings, and an optional apl_id with its SeguroApolice.
 */
namespace MelbeTro.Domain.Entities;

using System.Runtime.Serialization;

[DataContract]
public class CteSeguro
{
    [DataMember]
    public long cse_id { get; set; }
    [DataMember]
    public long cte_id { get; set; }
    [DataMember]
    public int cse_responsavel { get; set; }
    [DataMember]
    public string cse_nomeseguradora { get; set; }
    [DataMember]
    public string cse_numeroapolice { get; set; }

    /// <summary>
    /// Not a DataMember, so DataContractSerializer leaves apl_id out even though it is public.
    /// </summary>
    public long? apl_id { get; set; }
    public virtual SeguroApolice seguroapolice { get; set; } = null!;

    public virtual Cte Cte { get; set; } = null!;
    public CteSeguro()
    {
    }
}
