/*
 * Stores an exception timestamp, the exception text and a JSON string in each row, keyed by an Id
 * that SQLite assigns on insert.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("ErroGravacaoDados")]
    public class ErroGravacaoDados
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public DateTime? egd_datahoraexception { get; set; }
        public string egd_exception { get; set; }
        public string egd_json { get; set; }
    }
}
