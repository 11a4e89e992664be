/*
 * Carries one order line for reports, keyed by order and product. Besides quantity, unit price,
 * surcharge, discount and total, it holds the current and average cost and the customer
 * purchase-order reference. For each of ICMS, ICMS-ST and IPI it keeps a base, a rate and an
 * amount, followed by the NCM codes and the line's freight, insurance and other expenses.
 */
namespace MelbeTro.Domain.DTO.Reports
{
    public class PedidoItemRptDTO
    {
        public long ped_id { get; set; }
        public long pro_id { get; set; }
        public decimal pdi_quantidade { get; set; }
        public decimal pdi_valorunitario { get; set; }
        public decimal pdi_valoracrescimo { get; set; }
        public decimal pdi_valordesconto { get; set; }
        public decimal pdi_valortotal { get; set; }
        public decimal pdi_custoatual { get; set; }
        public decimal pdi_customedio { get; set; }
        public string pdi_nroordemcompra { get; set; }
        public int pdi_nroitemordemcompra { get; set; }
        /// <summary>
        /// Each tax is held as three separate stored values, and nothing in this type derives one
        /// from the others.
        /// </summary>
        public decimal pdi_basecalculoicms { get; set; }
        public decimal pdi_percentualicms { get; set; }
        public decimal pdi_valoricms { get; set; }
        public decimal pdi_basecalculoicmsst { get; set; }
        public decimal pdi_percentualicmsst { get; set; }
        public decimal pdi_valoricmsst { get; set; }
        public decimal pdi_basecalculoipi { get; set; }
        public decimal pdi_percentualipi { get; set; }
        public decimal pdi_valoripi { get; set; }
        public string pdi_ncm { get; set; }
        public string pdi_ncmext { get; set; }
        public decimal pdi_valorfrete { get; set; }
        public decimal pdi_valorseguro { get; set; }
        public decimal pdi_valoroutrasdespesas { get; set; }
        public string pdi_observacao { get; set; }
    }
}
