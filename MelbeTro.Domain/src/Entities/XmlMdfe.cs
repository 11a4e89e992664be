/*
 * Stores an MDF-e document's raw XML bytes alongside its chaveAcesso string.
 */
namespace MelbeTro.Domain.Entities
{
    public class XmlMdfe : MongoEntityBase
    {
        public string chaveAcesso { get; set; }
        public byte[] xml { get; set; }
    }
}
