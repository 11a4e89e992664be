/*
 * Stores one product's line in an inventory, optionally for one grade, with the stock before and
 * after the count, an optional difference, several optional cost figures and the individual
 * counts. ivi_diferencaestoque is stored, not computed from the two stock fields, so keeping it
 * consistent is the job of the code that fills it.
 */
using System;
using System.Collections.Generic;

namespace MelbeTro.Domain.Entities
{
    public class InventarioItem
    {
        public long ivi_id { get; set; }
        public long inv_id { get; set; }
        public long pro_id { get; set; }
        public long? prg_id { get; set; }
        public decimal ivi_estoqueanterior { get; set; }
        public decimal ivi_estoqueatual { get; set; }
        public DateTime? ivi_dataposicao { get; set; }
        public decimal? ivi_diferencaestoque { get; set; }
        public decimal? ivi_customedio { get; set; }
        public decimal? ivi_custoultimacompra { get; set; }
        public decimal? ivi_custocomicms { get; set; }
        public decimal? ivi_custosemicms { get; set; }
        public decimal? ivi_valorcustoinformado { get; set; }

        public virtual Inventario Inventario { get; set; }
        public virtual ICollection<InventarioItemContagem> InventarioItemContagem { get; set; }

        public InventarioItem()
        {
        }
    }
}
