/*
 * Plain data holder for one item row. It holds pdi_ id, quantity and value fields alongside pro_,
 * mgp_, ltp_ and ump_ display fields.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class RetornaPedidoItemDTO
    {
        /// <summary>
        /// PedidoId is an int, while pdi_id and pro_id are longs.
        /// </summary>
        public int PedidoId { get; set; }
        public long pdi_id { get; set; }
        public long pro_id { get; set; }
        public long? prg_id { get; set; }
        public decimal pdi_quantidade { get; set; }
        public decimal pdi_valorunitario { get; set; }
        /// <summary>
        /// pdi_valoracrescimo, pdi_valordesconto, the two custo fields, pdi_valorseguro and
        /// pdi_valoroutrasdespesas are nullable. pdi_valorfrete and the three icms fields are not
        /// nullable, so unset values read 0 there and null here.
        /// </summary>
        public decimal? pdi_valoracrescimo { get; set; }
        public decimal? pdi_valordesconto { get; set; }
        /// <summary>
        /// Stored, not derived. Nothing here checks it against quantity, unit value, acrescimo or
        /// desconto.
        /// </summary>
        public decimal pdi_valortotal { get; set; }
        public decimal? pdi_custoatual { get; set; }
        public decimal? pdi_customedio { get; set; }
        public string pdi_nroordemcompra { get; set; }
        public int pdi_nroitemordemcompra { get; set; }
        public decimal pdi_basecalculoicms { get; set; }
        public decimal pdi_percentualicms { get; set; }
        public decimal pdi_valoricms { get; set; }
        public string pdi_ncm { get; set; }
        public string pdi_ncmext { get; set; }
        public decimal pdi_valorfrete { get; set; }
        public decimal? pdi_valorseguro { get; set; }
        public decimal? pdi_valoroutrasdespesas { get; set; }
        public string pdi_observacao { get; set; }
        public string pro_descricao { get; set; }
        public string mgp_descricao { get; set; }
        public long? ltp_id { get; set; }
        public string ltp_nome { get; set; }
        public long pro_codigo { get; set; }
        public string pro_ean { get; set; }
        public string pro_ncm { get; set; }
        public string ump_id { get; set; }
        /// <summary>
        /// A string, so any numeric use requires parsing it first.
        /// </summary>
        public string ump_casasdecimais { get; set; }
    }
}
