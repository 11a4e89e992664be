/*
 * Join table that links an fpg_id to a cpg_id; both are indexed for lookups from either side, and
 * SQLite assigns Id on insert.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("FormaPgtoCondicaoPgto")]
    public class FormaPgtoCondicaoPgto
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        [Indexed]
        public long? cpg_id { get; set; }
        [Indexed]
        public long fpg_id { get; set; }
    }
}
