/*
 * Holds purchase, return and net totals as three independent decimals, plus a separate per-cidade
 * and per-uf value and quantity row.
 */
namespace MelbeTro.Domain.DTO.Dashboard
{
    public class TotalizadoresCompraDTO
    {
        public decimal vlr_total_compra { get; set; }
        public decimal vlr_total_devcompra { get; set; }
        public decimal vlr_compraliquida { get; set; }
    }

    public class CompraLiquidaCidadesDTO
    {
        public decimal valor_total { get; set; }
        public decimal qtde_total { get; set; }
        public string cidade { get; set; }
        public string uf { get; set; }
    }
}
