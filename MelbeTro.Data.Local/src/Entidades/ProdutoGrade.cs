/*
 * Maps a product grade row keyed by prg_id: EAN, label code, active flag and optional sale price
 * for product pro_id.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("ProdutoGrade")]
    public class ProdutoGrade
    {
        [PrimaryKey]
        public long? prg_id { get; set; }
        public string prg_ean { get; set; }
        public bool prg_ativa { get; set; }
        public string prg_codigoetiqueta { get; set; }
        public decimal? prg_valorvenda { get; set; }
        public long pro_id { get; set; }
    }
}
