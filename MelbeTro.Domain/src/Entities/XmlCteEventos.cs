/*
 * Stores one CT-e event: its key, protocol, event sequence number, event type and raw XML bytes.
 */
namespace MelbeTro.Domain.Entities
{
    public class XmlCteEventos : MongoEntityBase
    {
        public string chave { get; set; }
        public string protocolo { get; set; }
        public int sequenciaEvento { get; set; }
        public int tipoEvento { get; set; }
        public byte[] xml { get; set; }
    }
}
