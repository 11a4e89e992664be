/*
 * Holds one cliente string with decimal value and quantity totals.
 */
namespace MelbeTro.Domain.DTO.Dashboard
{
    public class VendaLiquidaClientesDTO
    {
        public decimal valor_total { get; set; }
        public decimal qtde_total { get; set; }
        public string cliente { get; set; }
    }
}
