/*
 * Stores a draft of nota-fiscal content as a string, keyed by ntf_id.
 */
namespace MelbeTro.Domain.Entities
{
    public class NfeRascunho : MongoEntityBase
    {
        public long ntf_id { get; set; }
        public string nota { get; set; }
    }
}
