/*
 * Flat record with no behaviour that holds fpg_ values alongside ctc_ and dbl_ values, so one
 * object carries one row spanning several prefixes.
 */
namespace MelbeTro.Domain.DTO
{
    public class FormaPagamentoDTO
    {
        public long fpg_id { get; set; }
        public string fpg_descricao { get; set; }
        public long? ctc_id { get; set; }
        public string ctc_descricao { get; set; }
        public bool fpg_ativo { get; set; }
        public bool fpg_emiteboleto { get; set; }
        public bool fpg_principal { get; set; }
        /// <summary>
        /// Nullable ints use null for "no value", while the bool flags default to false.
        /// </summary>
        public int? fpg_tipopagamento { get; set; }
        public bool fpg_imprimecarne { get; set; }
        public decimal? fpg_descontopadrao { get; set; }
        public string dbl_nomearquivoremessa { get; set; }
        public string dbl_extensaoarquivoremessa { get; set; }
        public int? dbl_padraoarquivoremessa { get; set; }
        public bool? fpg_padraosistema { get; set; }
        public int? fpg_tipoavistaaprazo { get; set; }
    }
}
