/*
 * Open installment total and credit limit, each a nullable decimal.
 */
namespace MelbeTro.Domain.DTO.ClienteCRM
{
    public class LimiteCreditoDTO
    {
        public decimal? Vlr_ParcelasAbertas { get; set; }
        public decimal? Vlr_LimiteCredito { get; set; }
    }
}
