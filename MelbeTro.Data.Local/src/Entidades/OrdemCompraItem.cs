/*
 * Maps one purchase-order item row. Every amount is nullable, so readers must handle a missing
 * quantity, unit value, freight, discount or total.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("OrdemCompraItem")]
    public class OrdemCompraItem
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public string mgp_descricao { get; set; }
        public decimal? ocp_desconto { get; set; }
        public decimal? ocp_frete { get; set; }
        /// <summary>
        /// Indexed for lookups but nullable, so several rows may lack it.
        /// </summary>
        [Indexed]
        public long? ocp_id { get; set; }
        public decimal? ocp_quantidade { get; set; }
        public decimal? ocp_valortotal { get; set; }
        public decimal? ocp_valorun { get; set; }
        public long orc_id { get; set; }
        public long? prg_id { get; set; }
        public long pro_id { get; set; }
    }
}
