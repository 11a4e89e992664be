/*
 * Full record for one pdi_ line of a ped_. Quantity, prices, costs, ICMS, ICMS-ST, IPI and extra
 * charge values are all non-nullable decimals that read 0 when unset. There is no constructor, so
 * atributos stays null until assigned. Nothing here computes pdi_valortotal from quantity, unit
 * price, acrescimo and desconto; it holds whatever value the caller stores.
 */
using System.Collections.Generic;

namespace MelbeTro.Domain.DTO
{
    public class PedidoItemDTO
    {
        public long pdi_id { get; set; }
        public long ped_id { get; set; }
        public long pro_id { get; set; }
        public string pro_descricao { get; set; }
        public string pro_ean { get; set; }
        public string prg_ean { get; set; }
        public long pro_codigo { get; set; }
        public long? prg_id { get; set; }
        public string ump_id { get; set; }
        /// <summary>
        /// ump_casasdecimais is stored beside pdi_quantidade but is not applied to it; no rounding
        /// happens in this type.
        /// </summary>
        public int ump_casasdecimais { get; set; }
        public decimal pdi_quantidade { get; set; }
        public decimal pdi_valorunitario { get; set; }
        public decimal pdi_valoracrescimo { get; set; }
        public decimal pdi_valordesconto { get; set; }
        public decimal pdi_valortotal { get; set; }
        public decimal pdi_custoatual { get; set; }
        public decimal pdi_customedio { get; set; }

        // Informações do pedido de compra
        public string pdi_nroordemcompra { get; set; }
        public int pdi_nroitemordemcompra { get; set; }
        public decimal pdi_basecalculoicms { get; set; }
        public decimal pdi_percentualicms { get; set; }
        public decimal pdi_valoricms { get; set; }
        public decimal pdi_basecalculoicmsst { get; set; }
        public decimal pdi_percentualicmsst { get; set; }
        public decimal pdi_valoricmsst { get; set; }
        public decimal pdi_basecalculoipi { get; set; }
        public decimal pdi_percentualipi { get; set; }
        public decimal pdi_valoripi { get; set; }
        public decimal pdi_valorfrete { get; set; }
        public decimal pdi_valorseguro { get; set; }
        public decimal pdi_valoroutrasdespesas { get; set; }
        public string pdi_observacao { get; set; }

        // Grades de produtos
        public List<AtributosGradeProdutoDTO> atributos { get; set; }
    }
}
