/*
 * Plain data holder of seven non-nullable decimal amounts, each of which reads 0 when not set. No
 * total is computed here, so any sum is left to the caller.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class RetornaValoresCaixaPdvDTO
    {
        public decimal abertura { get; set; }
        public decimal suprimento { get; set; }
        public decimal sangria { get; set; }
        public decimal venda { get; set; }
        public decimal despesa { get; set; }
        public decimal transferencia { get; set; }
        public decimal cancelamento { get; set; }
    }
}
