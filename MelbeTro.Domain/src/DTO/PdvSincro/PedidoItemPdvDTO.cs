/*
 * Flat row of one order item for point-of-sale sync: quantity, prices, costs and per-item tax
 * figures, keyed by pdi_id and its parent ped_id.
 */
namespace MelbeTro.Domain.DTO.PdvSincro
{
    /// <summary>
    /// Item de pedido enviado ao PDV na sincronização (as colunas que PedidoItemAppService.DownloadDados
    /// seleciona).
    /// </summary>
    public class PedidoItemPdvDTO
    {
        public long pdi_id { get; set; }
        public long ped_id { get; set; }
        /// <summary>
        /// prg_id is the only nullable key, so an item may lack it while pro_id is always present.
        /// </summary>
        public long? prg_id { get; set; }
        public long pro_id { get; set; }
        public decimal pdi_quantidade { get; set; }
        public decimal pdi_valorunitario { get; set; }
        public decimal pdi_valoracrescimo { get; set; }
        public decimal pdi_valordesconto { get; set; }
        public decimal pdi_custoatual { get; set; }
        public decimal pdi_customedio { get; set; }
        public string pdi_nroordemcompra { get; set; }
        public int? pdi_nroitemordemcompra { get; set; }
        /// <summary>
        /// The tax fields are nullable and stay null when not filled, unlike the price and cost
        /// decimals, which default to 0.
        /// </summary>
        public decimal? pdi_basecalculoicms { get; set; }
        public decimal? pdi_percentualicms { get; set; }
        public decimal? pdi_valoricms { get; set; }
        public decimal? pdi_basecalculoicmsst { get; set; }
        public decimal? pdi_percentualicmsst { get; set; }
        public decimal? pdi_valoricmsst { get; set; }
        public decimal? pdi_basecalculoipi { get; set; }
        public decimal? pdi_percentualipi { get; set; }
        public decimal? pdi_valoripi { get; set; }
        public string pdi_ncm { get; set; }
        public decimal pdi_valorfrete { get; set; }
        public decimal pdi_valorseguro { get; set; }
        public decimal pdi_valoroutrasdespesas { get; set; }
        public string pdi_observacao { get; set; }
        public int pdi_numeroitem { get; set; }
        /// <summary>
        /// Nullable, so a missing returned or delivered quantity comes through as null rather than
        /// 0.
        /// </summary>
        public decimal? pdi_qtdedevolvido { get; set; }
        public decimal? pdi_qtdeentregue { get; set; }
    }
}
