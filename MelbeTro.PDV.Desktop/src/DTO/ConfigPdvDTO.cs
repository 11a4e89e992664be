/*
 * Settings bag for the point of sale: pre-sale use, scale port and barcode layout, and report
 * choices, with no logic.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class ConfigPdvDTO
    {
        public int TipoPdv { get; set; }
        public bool UtilizaPreVenda { get; set; }
        public int? PortaPreVenda { get; set; }
        public int? PortaBalanca { get; set; }
        public int? VelocidadePortaBalanca { get; set; }
        public int? ModeloBalanca { get; set; }
        public int? DigitoInicialBalanca { get; set; }
        public int? TamanhoCodBarrasBalanca { get; set; }
        /// <summary>
        /// The start/end pairs are nullable ints with no checked relation; nothing here stops a
        /// start from exceeding its end, and null means not set.
        /// </summary>
        public int? BalancaCodBarProdutoInicio { get; set; }
        public int? BalancaCodBarProdutoFim { get; set; }
        public int? BalancaCodBarPesoValorInicio { get; set; }
        public int? BalancaCodBarPesoValorFim { get; set; }
        public int? BalancaCodBarPesoOuValor { get; set; }
        public int? BalancaCodBarCasasDecimais { get; set; }
        /// <summary>
        /// ModeloRelatorio and TipoPdv are non-null ints, so they read 0 when never set.
        /// </summary>
        public int ModeloRelatorio { get; set; }
        public string IdRelatorioCarne { get; set; }
        public string IdRelatorioOrcamento { get; set; }
    }
}
