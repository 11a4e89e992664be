/*
 * Maps a tax rule id (trb_id, supplied rather than generated) to its cct_id and its string cst_id
 * in the local database.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("TributacaoIbsCbs")]
    public class TributacaoIbsCbs
    {
        [PrimaryKey]
        public long trb_id { get; set; }
        public long cct_id { get; set; }
        public string cst_id { get; set; }
    }
}
