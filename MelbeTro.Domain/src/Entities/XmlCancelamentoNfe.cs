/*
 * Mongo document holding the cancellation XML of an NFe by its access key, both as text and as
 * bytes.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities
{
    public class XmlCancelamentoNfe : MongoEntityBase
    {
        public string chaveNfe { get; set; }

        /// <summary>
        /// Omitted from the stored document when null.
        /// </summary>
        [BsonIgnoreIfNull]
        public string xmlCancelamento { get; set; }

        public byte[] xmlDeCancelamento { get; set; }
    }
}
