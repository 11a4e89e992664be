using MongoDB.Bson;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Base for MongoDB documents that use an ObjectId as _id.
    /// </summary>
    public abstract class MongoEntityIbptBase
    {
        public ObjectId _id { get; set; }
    }
}
