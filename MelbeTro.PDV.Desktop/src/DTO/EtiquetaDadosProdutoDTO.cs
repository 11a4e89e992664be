/*
 * Per-product label data held as strings, the price included; only numeroCopias is a nullable int.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class EtiquetaDadosProdutoDTO
    {
        public string codigoProduto { get; set; }
        public string codigoBarras { get; set; }
        public string precoProduto { get; set; }
        public string descricaoProduto { get; set; }
        public string gradeProduto { get; set; }
        public int? numeroCopias { get; set; }
    }
}
