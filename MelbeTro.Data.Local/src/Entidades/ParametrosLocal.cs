/*
 * Maps a parameter row keyed by the caller-supplied par_id, holding a document message for loc_id.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("ParametrosLocal")]
    public class ParametrosLocal
    {
        [PrimaryKey]
        public int par_id { get; set; }
        public long loc_id { get; set; }
        public string par_mensagemdocumentos { get; set; }
    }
}
