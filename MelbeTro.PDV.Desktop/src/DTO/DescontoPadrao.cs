/*
 * Three nullable decimals: a percentage, a base and a value; nothing here computes one from the
 * others.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class DescontoPadrao
    {
        public decimal? percentualDesconto { get; set; }
        public decimal? baseCalculo { get; set; }
        public decimal? valorDesconto { get; set; }
    }
}
