/*
 * Maps a product lot row with its expiry date and current balance, keyed by the caller-supplied
 * prl_id.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("ProdutoLote")]
    public class ProdutoLote
    {
        [PrimaryKey]
        public long prl_id { get; set; }
        public DateTime prl_datavencimento { get; set; }
        public decimal prl_saldo { get; set; }
        public long pro_id { get; set; }
    }
}
