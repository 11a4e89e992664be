using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("FormaPgtoCondicaoPgto")]
    public class FormaPgtoCondicaoPgto
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public long? cpg_id { get; set; }
        public long fpg_id { get; set; }
    }
}
