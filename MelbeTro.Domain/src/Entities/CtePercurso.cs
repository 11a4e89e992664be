/*
 * Ties one Estado, by est_id, to a Cte, by cte_id, at position cpe_sequencia; nothing here checks
 * that positions are unique within a Cte.
 */
namespace MelbeTro.Domain.Entities;

using System.Runtime.Serialization;

[DataContract]
public class CtePercurso
{
    [DataMember]
    public long cpe_id { get; set; }
    [DataMember]
    public long cte_id { get; set; }
    [DataMember]
    public int est_id { get; set; }
    [DataMember]
    public int cpe_sequencia { get; set; }
    public virtual Estado Estado { get; set; } = null!;
    public virtual Cte Cte { get; set; } = null!;
    public CtePercurso()
    {
    }
}
