/*
 * Holds one record of string codes, an int, a description, four decimals and two dates for
 * MongoDB; with no renaming attributes, each property keeps its own element name by default.
 */
using System;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Attributes;

namespace MelbeTro.Domain.Entities.IBPT
{
    public class IBPT_MS : MongoEntityIbptBase
    {
        public string codigo { get; set; }
        public string ex { get; set; }
        public int tipo { get; set; }
        public string descricao { get; set; }
        public decimal nacionalfederal { get; set; }
        public decimal importadosfederal { get; set; }
        public decimal estadual { get; set; }
        public decimal municipal { get; set; }
        /// <summary>
        /// Under the MongoDB driver's defaults, both dates are stored in UTC and read back with
        /// Kind Utc.
        /// </summary>
        public DateTime vigenciainicio { get; set; }
        public DateTime vigenciafim { get; set; }
        public string chave { get; set; }
        public string versao { get; set; }
        public string fonte { get; set; }
    }
}
