/*
 * Holds values for one periodo in three numbered groups, each with valorCredito, AjusteCredito,
 * valorDebito and AjusteDebito; every amount is decimal?, so any of the twelve can be null rather
 * than 0.
 */
namespace MelbeTro.Domain.DTO.SPED
{
    public class ApuracaoIcmsDTO
    {
        public string periodo { get; set; }
        public decimal? valorCredito1 { get; set; }
        public decimal? AjusteCredito1 { get; set; }
        public decimal? valorDebito1 { get; set; }
        public decimal? AjusteDebito1 { get; set; }
        public decimal? valorCredito2 { get; set; }
        public decimal? AjusteCredito2 { get; set; }
        public decimal? valorDebito2 { get; set; }
        public decimal? AjusteDebito2 { get; set; }
        public decimal? valorCredito3 { get; set; }
        public decimal? AjusteCredito3 { get; set; }
        public decimal? valorDebito3 { get; set; }
        public decimal? AjusteDebito3 { get; set; }
    }
}
