/*
 * Holds one fornecedor string with decimal value and quantity totals.
 */
namespace MelbeTro.Domain.DTO.Dashboard
{
    public class CompraLiquidaFornecedoresDTO
    {
        public decimal valor_total { get; set; }
        public decimal qtde_total { get; set; }
        public string fornecedor { get; set; }
    }
}
