/*
 * Stores a negotiation proposal for a prospect as a Mongo document. The date, representative,
 * prospect, plans and add-on packages are all plain strings, alongside an optional discount
 * percentage and an integer status.
 */
using System;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;

namespace MelbeTro.Domain.Entities
{
    public class PropostaNegociacaoProspect : MongoEntityBase
    {
        public string nome { get; set; }
        public string data { get; set; }
        public string representante { get; set; }
        public string prospect { get; set; }
        public string planos { get; set; }
        public string pacotesadicionais { get; set; }
        public Nullable<decimal> percentualdesconto { get; set; }
        public int status { get; set; }
    }
}
