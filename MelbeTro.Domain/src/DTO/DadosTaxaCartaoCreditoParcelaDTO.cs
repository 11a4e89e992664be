/*
 * One installment-rate band: minimum and maximum installment counts and the rate that applies.
 */
namespace MelbeTro.Domain.DTO
{
    public class DadosTaxaCartaoCreditoParcelaDTO
    {
        /// <summary>
        /// No check here that minimum ≤ maximum or that the rate is non-negative.
        /// </summary>
        public int tcp_parcelaminima { get; set; }
        public int tcp_parcelamaxima { get; set; }
        public decimal tcp_taxa { get; set; }
    }
}
