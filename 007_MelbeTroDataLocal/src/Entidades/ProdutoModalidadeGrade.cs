using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("ProdutoModalidadeGrade")]
    public class ProdutoModalidadeGrade
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public long mgp_id { get; set; }
        public long? prg_id { get; set; }
    }
}
