/*
 * Mongo document holding the correction letter XML for an NFe key and its event sequence.
 */
using MelbeTro.Domain.Enuns;

namespace MelbeTro.Domain.Entities
{
    public class XmlCartaCorrecaoNfe : MongoEntityBase
    {
        public string chaveNfe { get; set; }
        public string xmlCCe { get; set; }
        public int sequenciaEvento { get; set; }
    }
}
