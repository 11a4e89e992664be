/*
 * Mongo document storing the XML bytes of one NFe event with its key, protocol, event sequence and
 * event type code.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities
{
    public class XmlNfeEventos : MongoEntityBase
    {
        public string chave { get; set; }
        public string protocolo { get; set; }
        public int sequenciaEvento { get; set; }
        public int tipoEvento { get; set; }
        public byte[] xml { get; set; }
    }
}
