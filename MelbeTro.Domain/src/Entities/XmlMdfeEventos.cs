/*
 * Stores one MDF-e event's XML bytes with its protocol, sequence and type; the key field is named
 * chaveNfe.
 */
namespace MelbeTro.Domain.Entities
{
    public class XmlMdfeEventos : MongoEntityBase
    {
        public string chaveNfe { get; set; }
        public string protocolo { get; set; }
        public int sequenciaEvento { get; set; }
        public int tipoEvento { get; set; }
        public byte[] xml { get; set; }
    }
}
