/*
 * Maps the Ncm table: an ncm_id the caller sets and its ncm_codigo text.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("Ncm")]
    public class Ncm
    {
        [PrimaryKey]
        public long ncm_id { get; set; }
        public string ncm_codigo { get; set; }
    }
}
