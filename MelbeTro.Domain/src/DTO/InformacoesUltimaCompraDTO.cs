/*
 * Nine nullable decimals with no logic. Each stays null when unset, and arithmetic with a null one
 * yields null, as in 10m * (decimal?)null.
 */
namespace MelbeTro.Domain.DTO
{
    public class InformacoesUltimaCompraDTO
    {
        public decimal? vlrbcstretido { get; set; }
        public decimal? percstretido { get; set; }
        public decimal? vlrstretido { get; set; }
        public decimal? vlrbcicmsst { get; set; }
        public decimal? percicmsst { get; set; }
        public decimal? vlricmsst { get; set; }
        public decimal? qtdeultimacompra { get; set; }
        public decimal? vlricmssubstituto { get; set; }
        public decimal? vlricms { get; set; }
    }
}
