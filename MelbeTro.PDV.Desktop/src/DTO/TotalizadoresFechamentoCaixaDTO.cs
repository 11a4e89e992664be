/*
 * Plain data holder of totals and two long numbers. Every member is nullable, so an unset field is
 * null rather than 0. valorVendaLiquida is stored here and is not derived from the other values.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class TotalizadoresFechamentoCaixaDTO
    {
        public int? qtdeVendas { get; set; }
        public long? numeroPrimeiraNfce { get; set; }
        public long? numeroUltimaNfce { get; set; }
        public decimal? valorVendaBruta { get; set; }
        public decimal? valorCancelamentos { get; set; }
        public decimal? valorAcrescimos { get; set; }
        public decimal? valorDescontos { get; set; }
        public decimal? valorVendaLiquida { get; set; }
        public decimal? valorVendaDevolvida { get; set; }
    }
}
