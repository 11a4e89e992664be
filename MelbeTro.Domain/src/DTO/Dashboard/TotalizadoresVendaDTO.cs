/*
 * Holds sales, returns and net sales as three decimals that are each set independently.
 */
namespace MelbeTro.Domain.DTO.Dashboard
{
    public class TotalizadoresVendaDTO
    {
        public decimal vlr_total_venda { get; set; }
        public decimal vlr_total_devvenda { get; set; }
        public decimal vlr_vendaliquida { get; set; }
    }
}
