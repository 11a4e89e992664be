/*
 * Stores an NF-e's distribution XML under chaveNfe, both as optional text and as raw bytes.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace MelbeTro.Domain.Entities
{
  public class XmlNfe : MongoEntityBase
  {
    public string chaveNfe { get; set; }

    /// <summary>
    /// BsonIgnoreIfNull leaves this field out of the stored document whenever it is null.
    /// </summary>
    [BsonIgnoreIfNull]
    public string xmlDistribuicaoNfe { get; set; }

    public byte[] xmlDistribuicao { get; set; }
  }
}
