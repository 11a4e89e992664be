/*
 * Links a grade modality mgp_id to a product grade prg_id. Both columns are indexed, so lookups
 * work either way.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("ProdutoModalidadeGrade")]
    public class ProdutoModalidadeGrade
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        [Indexed]
        public long mgp_id { get; set; }
        [Indexed]
        public long? prg_id { get; set; }
    }
}
