/*
 * One installment line under DetalhementoRecebimentoCartaoDTO: document number, installment number
 * and a barcode string.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    /// <summary>
    /// DetalhamentoRecebimentoCartaoParcelaDTO
    /// </summary>
    public class DetalhamentoRecebimentoCartaoParcelaDTO
    {
        public string cpr_numerodocumento { get; set; }
        public int prc_numeroparcela { get; set; }
        public string prc_codigobarras { get; set; }
    }
}
