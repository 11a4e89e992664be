/*
 * Maps the Cbo table, whose only column, cbo_id, is a key the caller supplies.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("Cbo")]
    public class Cbo
    {
        [PrimaryKey]
        public int cbo_id { get; set; }
    }
}
