/*
 * Three nullable decimals for a base, a percentage and a value; none is computed here.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class PercentualJuros
    {
        public decimal? baseCalculo { get; set; }
        public decimal? percentualJuros { get; set; }
        public decimal? valorJuros { get; set; }
    }
}
