/*
 * Pairs a text with a URL on a MongoEntityBase-derived record; neither is validated.
 */
namespace MelbeTro.Domain.Entities
{
    public class DicasMelbeTro : MongoEntityBase
    {

        public string texto { get; set; }

        public string url { get; set; }
    }
}
