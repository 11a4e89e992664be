/*
 * Payment line with form and condition ids and descriptions, gross, net and change values,
 * integration fields and a print flag.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class NotaFiscalFormasPgtoDTO
    {
        public int NotaFiscalId { get; set; }
        public long fpg_id { get; set; }
        public long? cpg_id { get; set; }
        /// <summary>
        /// nfp_valor and nfp_valorliquido are separate fields; nothing here derives one from the
        /// other.
        /// </summary>
        public decimal nfp_valor { get; set; }
        public decimal nfp_valorliquido { get; set; }
        public decimal? nfp_valortroco { get; set; }
        public string fpg_descricao { get; set; }
        public string cpg_descricao { get; set; }
        public string nfp_codigovalepresente { get; set; }
        /// <summary>
        /// Nullable int, while fpg_tipointegracao below is non-null, unlike in FormaPgto.
        /// </summary>
        public int? IntegraPagtoId { get; set; }
        public int fpg_tipointegracao { get; set; }
        public bool fpg_imprimecarne { get; set; }
        public int fpg_tipopagamento { get; set; }
        public string imp_idintegracao { get; set; }
    }
}
