/*
 * Holds one cidade and uf pair with decimal value and quantity totals.
 */
namespace MelbeTro.Domain.DTO.Dashboard
{
    public class VendaLiquidaCidadesDTO
    {
        public decimal valor_total { get; set; }
        public decimal qtde_total { get; set; }
        public string cidade { get; set; }
        public string uf { get; set; }
    }
}
