/*
 * SQLite-mapped AntecipacaoMovimento row: a decimal amount with a settlement date and a reversal
 * flag, keyed locally by an auto-increment Id.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("AntecipacaoMovimento")]
    public class AntecipacaoMovimento
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public int NotaFiscalId { get; set; }
        public long? acf_id { get; set; }
        public DateTime anm_dataquitacao { get; set; }
        public bool anm_estornado { get; set; }
        public decimal anm_valor { get; set; }
        public int id_Antecipacao { get; set; }
        public long? ntf_id { get; set; }
        /// <summary>
        /// Indexed and nullable, so rows can be found by anm_id or can lack it.
        /// </summary>
        [Indexed]
        public long? anm_id { get; set; }
    }
}
