/*
 * Maps an order status row keyed by stp_id, with an optional previous status, an active flag and a
 * situation.
 */
using System;
using SQLite;

namespace MelbeTro.Data.Local.Entidades
{
    [Table("StatusPedido")]
    public class StatusPedido
    {
        [PrimaryKey]
        public long stp_id { get; set; }
        public long? stp_statusanterior { get; set; }
        public bool stp_ativo { get; set; }
        public int stp_situacao { get; set; }
    }
}
