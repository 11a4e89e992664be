/*
 * Payment form record with account and location links, type codes, default condition and discount,
 * several print flags, and integration and TEF options.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class FormaPgto
    {
        /// <summary>
        /// An int here, while FaturamentoDTO and others use long for fpg_id.
        /// </summary>
        public int fpg_id { get; set; }
        public long? ctc_id { get; set; }
        public long? loc_id { get; set; }
        public string fpg_descricao { get; set; }
        public bool fpg_ativo { get; set; }
        public int fpg_tipopagamento { get; set; }
        public long? fpg_condicaopadrao { get; set; }
        public bool fpg_principal { get; set; }
        public bool fpg_emiteboleto { get; set; }
        public bool fpg_imprimecarne { get; set; }
        public decimal? fpg_descontopadrao { get; set; }
        public bool fpg_padraosistema { get; set; }
        public int fpg_tipoavistaaprazo { get; set; }
        public int? fpg_tipointegracao { get; set; }
        /// <summary>
        /// fpg_usatef and fpg_tipointegracao are nullable, so unset differs from false or 0.
        /// </summary>
        public bool? fpg_usatef { get; set; }
        public int? fpg_codigofuncaotef { get; set; }
    }
}
