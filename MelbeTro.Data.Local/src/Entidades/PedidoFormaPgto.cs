/*
 * Maps one payment-method line of an order, with its value. The constructor links it by the local
 * PedidoId and leaves ped_id and the keys unset.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("PedidoFormaPgto")]
    public class PedidoFormaPgto
    {
        [PrimaryKey, AutoIncrement]
        public int? Id { get; set; }
        [Indexed]
        public long? pfp_id { get; set; }
        public decimal pfp_valor { get; set; }
        /// <summary>
        /// Not nullable, so an object built with the constructor carries zero here.
        /// </summary>
        public long ped_id { get; set; }
        public int? PedidoId { get; set; }
        public long fpg_id { get; set; }
        public long? cpg_id { get; set; }

        public PedidoFormaPgto()
        {
        }

        public PedidoFormaPgto(int? PedidoId, long fpg_id, long? cpg_id, decimal pfp_valor)
        {
            this.PedidoId = PedidoId;
            this.fpg_id = fpg_id;
            this.cpg_id = cpg_id;
            this.pfp_valor = pfp_valor;
        }
    }
}
