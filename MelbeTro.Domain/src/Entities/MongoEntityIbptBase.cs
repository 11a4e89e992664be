using MongoDB.Bson;

namespace MelbeTro.Domain.Entities
{
    /// <summary>
    /// Base for MongoDB documents that use an ObjectId as _id.
    /// </summary>
    public abstract class MongoEntityIbptBase
    {
        [System.Web.Script.Serialization.ScriptIgnore] // o JavaScriptSerializer do Mono escreve o ObjectId sem aspas
        public ObjectId _id { get; set; }
    }
}
