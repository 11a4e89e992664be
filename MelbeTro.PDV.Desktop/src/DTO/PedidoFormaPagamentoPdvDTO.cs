/*
 * One element of PedidoPdvDTO.formasPagamento. It holds two id/description pairs and the decimal
 * amount assigned to that entry.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class PedidoFormaPagamentoPdvDTO
    {
        public long fpg_id { get; set; }
        public string fpg_descricao { get; set; }
        public long cpg_id { get; set; }
        public string cpg_descricao { get; set; }
        public decimal valorPagamento { get; set; }
    }
}
