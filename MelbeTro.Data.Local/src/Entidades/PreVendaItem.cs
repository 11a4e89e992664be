/*
 * Maps one pre-sale item row: product, optional grade, EAN, description, quantity, unit price and
 * optional discount, tied to its pre-sale through IdPreVenda.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("PreVendaItem")]
    public class PreVendaItem
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public long? prg_id { get; set; }
        public decimal pri_qtde { get; set; }
        public decimal? pri_valordesconto { get; set; }
        public decimal pri_valorunitario { get; set; }
        public string pro_descricao { get; set; }
        public string pro_ean { get; set; }
        public long pro_id { get; set; }
        public int? IdPreVenda { get; set; }
    }
}
