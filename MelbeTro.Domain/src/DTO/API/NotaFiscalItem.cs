/*
 * Describes one line of a NotaFiscal: product id, item number, quantity and unit price are
 * required, discount, other, freight and insurance amounts are nullable per item, and CFOP and NCM
 * travel as value objects.
 */
namespace MelbeTro.Domain.DTO.API
{
    using MelbeTro.Domain.ValueObjects;

    public class NotaFiscalItem
    {
        public long? nfi_id { get; set; }

        public long pro_id { get; set; }

        public long? prg_id { get; set; } 

        public int nfi_numeroitem { get; set; }

        /// <summary>
        /// Quantity and unit price are decimal, so their product keeps exact decimal digits; no
        /// line total is stored here.
        /// </summary>
        public decimal nfi_qtde { get; set; }

        public decimal nfi_valorunitario { get; set; }

        public decimal? nfi_valordesconto { get; set; }

        public decimal? nfi_valoroutros { get; set; }

        public decimal? nfi_valorfrete { get; set; }

        public decimal? nfi_valorseguro { get; set; }

        public string nfi_numeropedidocompra { get; set; }

        public int? nfi_itempedidocompra { get; set; }

        public string nfi_informacaoadicional { get; set; }

        public CFOP nfi_cfop { get; set; }

        public long icm_id { get; set; }

        public long? cso_id { get; set; }

        public long? ocp_id { get; set; }

        public long? cst_id { get; set; }

        public NCM nfi_ncm { get; set; }
    }
}
