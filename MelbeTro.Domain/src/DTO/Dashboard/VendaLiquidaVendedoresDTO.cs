/*
 * Holds one vendedor string with decimal value and quantity totals.
 */
namespace MelbeTro.Domain.DTO.Dashboard
{
    public class VendaLiquidaVendedoresDTO
    {
        public decimal valor_total { get; set; }
        public decimal qtde_total { get; set; }
        public string vendedor { get; set; }
    }
}
