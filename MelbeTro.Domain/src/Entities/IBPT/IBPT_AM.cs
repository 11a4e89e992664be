/*
 * Holds one row of table data as plain read-write properties on top of MongoEntityIbptBase: text
 * codigo and ex, an integer tipo, a descricao, four decimal figures, a vigencia date window, and
 * chave, versao and fonte strings.
 */
using System;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Attributes;

namespace MelbeTro.Domain.Entities.IBPT
{
    public class IBPT_AM : MongoEntityIbptBase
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
        /// Nothing checks vigenciainicio against vigenciafim, and either one left unset stays
        /// DateTime.MinValue.
        /// </summary>
        public DateTime vigenciainicio { get; set; }
        public DateTime vigenciafim { get; set; }
        public string chave { get; set; }
        public string versao { get; set; }
        public string fonte { get; set; }
    }
}
