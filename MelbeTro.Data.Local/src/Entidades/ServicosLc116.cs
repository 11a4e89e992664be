/*
 * Stores indexed csv_id values under a generated local Id; both are nullable.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("ServicosLc116")]
    public class ServicosLc116
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        [Indexed]
        public int? csv_id { get; set; }
    }
}
