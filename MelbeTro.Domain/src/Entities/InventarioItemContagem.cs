/*
 * Records one count of an inventory item: which user counted, the quantity counted and when, with
 * navigations to the item and to the user.
 */
using System;

namespace MelbeTro.Domain.Entities
{
    public class InventarioItemContagem
    {
        public long iic_id { get; set; }
        public long ivi_id { get; set; }
        public long usu_id { get; set; }
        public decimal iic_quantidade { get; set; }
        public DateTime iic_datahora { get; set; }

        public virtual InventarioItem InventarioItem { get; set; }
        public virtual Usuario Usuario { get; set; }

        public InventarioItemContagem()
        {
        }
    }
}
