/*
 * Stores an NFS-e's distribution XML bytes with its key and its integer provider, version and
 * status codes.
 */
namespace MelbeTro.Domain.Entities
{
  public class XmlNfse : MongoEntityBase
  {
    public string chave { get; set; }
    public int provedorNfse { get; set; }
    public int versaoNfse { get; set; }
    public int statusNfse { get; set; }
    public byte[] xmlDistribuicao { get; set; }
  }
}
