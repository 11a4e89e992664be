/*
 * Plain data holder for one payment row and the element type of NfcePdvDevolucaoDTO.FormaPgto. It
 * carries ids, a value and two descriptions.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class NotaFiscalPdvDevolucaoFormaPagtoDTO
    {
        public long nfp_id { get; set; }
        public long ntf_id { get; set; }
        public long fpg_id { get; set; }
        public long cpg_id { get; set; }
        /// <summary>
        /// Non-nullable, so a row whose value was never set reads 0.
        /// </summary>
        public decimal nfp_valor { get; set; }
        public string fpg_descricao { get; set; }
        public string cpg_descricao { get; set; }
    }
}
