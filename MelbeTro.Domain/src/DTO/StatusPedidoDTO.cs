/*
 * One stp_ status with its ListaPedidoDTO rows grouped under it. The constructor starts Pedidos
 * empty so rows can be added directly. stp_statusanterior is a nullable long and may be null.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class StatusPedidoDTO
    {
        public long? stp_id { get; set; }
        public int? emp_id { get; set; }
        public long? stp_statusanterior { get; set; }
        public string stp_descricao { get; set; }
        public bool stp_ativo { get; set; }
        public string stp_corstatus { get; set; }
        public bool stp_permiteemissaonf { get; set; }
        public bool stp_permiteeditarpedido { get; set; }
        public bool stp_pedidoconcluido { get; set; }
        public bool stp_pedidocancelado { get; set; }
        public List<ListaPedidoDTO> Pedidos { get; set; }

        public StatusPedidoDTO()
        {
            Pedidos = new List<ListaPedidoDTO>();
        }
    }
}
