/*
 * Stores one NFS-e event's distribution XML bytes with its key, its integer provider and version
 * codes, its event sequence and its event type.
 */
namespace MelbeTro.Domain.Entities
{
    public class XmlNfseEventos : MongoEntityBase
    {
        public string chave { get; set; }
        public int provedorNfse { get; set; }
        public int versaoNfse { get; set; }
        public int sequenciaEvento { get; set; }
        public int tipoEvento { get; set; }
        public byte[] xmlDistribuicao { get; set; }
    }
}
