/*
 * Lists favourite products by pro_id, with a display position in prf_ordem, under a generated Id.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("ProdutosFavoritos")]
    public class ProdutosFavoritos
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public long pro_id { get; set; }
        public int prf_ordem { get; set; }
    }
}
