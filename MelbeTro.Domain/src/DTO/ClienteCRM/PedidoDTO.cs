/*
 * Customer order summary with the same shape as the orcamento summary: total count decimal? and
 * open count int?.
 */
namespace MelbeTro.Domain.DTO.ClienteCRM
{
    public class PedidoDTO
    {
        public decimal? Percentual_Vendas_Pedidos { get; set; }
        public decimal? Qtde_Pedidos { get; set; }
        public decimal? Vlr_Total_Pedidos { get; set; }
        public int? Qtde_Pedidos_Abertos { get; set; }
    }
}
