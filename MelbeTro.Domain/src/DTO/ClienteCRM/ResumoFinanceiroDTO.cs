/*
 * Customer sales totals and receivables, all nullable decimals, with no computed relation kept
 * between them.
 */
namespace MelbeTro.Domain.DTO.ClienteCRM
{
    public class ResumoFinanceiroDTO
    {
        public decimal? Vlr_TotalVendas { get; set; }
        public decimal? Vlr_TotalVendasAVista { get; set; }
        public decimal? Vlr_TotalVendasAPrazo { get; set; }
        public decimal? Vlr_ParcelasAReceber { get; set; }
    }
}
