/*
 * Maps one item of a conditional sale: product, optional grade, sequence, quantity, unit value and
 * the quantity returned. The parent is linked both by the local VendaCondicionalId and by vnc_id.
 * The constructor sets both of these along with vci_id.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("VendaCondicionalItem")]
    public class VendaCondicionalItem
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        public int? VendaCondicionalId { get; set; }
        public long? prg_id { get; set; }
        public long pro_id { get; set; }
        /// <summary>
        /// A decimal, like the quantity, so fractional returns can be stored.
        /// </summary>
        public decimal vci_devolvido { get; set; }
        [Indexed]
        public long? vci_id { get; set; }
        public decimal vci_quantidade { get; set; }
        public int vci_sequencia { get; set; }
        public decimal vci_valorun { get; set; }
        public long? vnc_id { get; set; }

        public VendaCondicionalItem()
        {
        }

        public VendaCondicionalItem(int? VendaCondicionalId, long pro_id, long? prg_id, int vci_sequencia, decimal vci_quantidade, decimal vci_valorun, decimal vci_devolvido, long? vnc_id, long? vci_id)
        {
            this.VendaCondicionalId = VendaCondicionalId;
            this.pro_id = pro_id;
            this.prg_id = prg_id;
            this.vci_sequencia = vci_sequencia;
            this.vci_quantidade = vci_quantidade;
            this.vci_valorun = vci_valorun;
            this.vci_devolvido = vci_devolvido;
            this.vnc_id = vnc_id;
            this.vci_id = vci_id;
        }
    }
}
