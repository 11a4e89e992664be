/*
 * Plain data holder for one row of a list. It flattens fields with the ped_, stp_ and pes_
 * prefixes into one object.
 */
using System;

namespace MelbeTro.PDV.Desktop.DTO
{
    public class ListaPedidoPdvDTO
    {
        /// <summary>
        /// Id and ped_id are both longs, and nothing in this class keeps them equal.
        /// </summary>
        public long Id { get; set; }
        public long ped_id { get; set; }
        public long ped_numero { get; set; }
        public long ven_id { get; set; }
        /// <summary>
        /// All three dates are non-nullable, so an unset one reads as DateTime.MinValue instead of
        /// null.
        /// </summary>
        public DateTime ped_datainclusao { get; set; }
        public DateTime ped_dataprevisaoentrega { get; set; }
        public DateTime ped_datavalidade { get; set; }
        public long stp_id { get; set; }
        /// <summary>
        /// Two independent flags. Nothing here stops both from being true at once.
        /// </summary>
        public bool stp_pedidoconcluido { get; set; }
        public bool stp_pedidocancelado { get; set; }
        public string pes_nome { get; set; }
        public decimal valorTotalPedido { get; set; }
        public string stp_descricao { get; set; }
        public string stp_corstatus { get; set; }
        public bool ped_ativo { get; set; }
    }
}
