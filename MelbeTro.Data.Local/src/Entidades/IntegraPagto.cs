/*
 * Stores one payment integration record per row: several text identifiers, the raw JSON, integer
 * codes and the amount, keyed by an Id that SQLite assigns on insert.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("IntegraPagto")]
    public class IntegraPagto
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public long? adq_id { get; set; }
        public string imp_adquirinte { get; set; }
        public string imp_autorizacao { get; set; }
        public string imp_autorizacaonsu { get; set; }
        public string imp_bandeiracartao { get; set; }
        public string imp_cnpjadquirente { get; set; }
        /// <summary>
        /// imp_datainclusao and imp_valor are not nullable, so a row left unset stores
        /// DateTime.MinValue and 0.
        /// </summary>
        public DateTime imp_datainclusao { get; set; }
        /// <summary>
        /// imp_id is a separate nullable long, distinct from the local Id key.
        /// </summary>
        public long? imp_id { get; set; }
        public string imp_idintegracao { get; set; }
        public string imp_json { get; set; }
        public int? imp_metodopgto { get; set; }
        public int? imp_qtdeparcelas { get; set; }
        public int? imp_statuspgto { get; set; }
        public int? imp_submetodopgto { get; set; }
        public int? imp_tipopgto { get; set; }
        public decimal imp_valor { get; set; }
    }
}
