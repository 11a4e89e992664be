/*
 * Carries one stock row for a product at a location as plain settable properties with no logic:
 * identifiers, quantities, cost and total figures, and an inventory month held both as text and as
 * an int. Most numeric figures are nullable decimals, so a missing value stays null rather than
 * reading as zero.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class InventarioDTO
    {        
        public long? pre_id { get; set; }
        public int emp_id { get; set; }
        public long loc_id { get; set; }
        public string loc_descricao { get; set; }
        public long pro_id { get; set; }
        public string pro_descricao { get; set; }
        public long pro_codigo { get; set; }
        public string pro_ean { get; set; }
        public int? pre_tiporegistro { get; set; }
        public decimal? pre_qtde { get; set; }
        public decimal? pre_qtdePedido { get; set; }
        public decimal? pre_qtdeCondicional { get; set; }
        public decimal? pre_qtdeInventario { get; set; }
        /// <summary>
        /// Not nullable, so an instance whose date was never set holds DateTime.MinValue rather
        /// than null, unlike the nullable pre_dataposicao in the stock list rows.
        /// </summary>
        public DateTime pre_dataposicao { get; set; }
        public decimal? valorTotalVendas { get; set; }
        public decimal? valorTotalEntradas { get; set; }
        public decimal? inventario { get; set; }
        public decimal? estoqueInicial { get; set; }
        public decimal? custoComIcms { get; set; }
        public decimal? custoSemIcms { get; set; }
        public decimal? totalQuantidade { get; set; }
        public decimal? custoUltimaCompra { get; set; }
        public decimal? totalQtdEntrada { get; set; }
        public decimal? totalQtdSaida { get; set; }
        public string mesInventario { get; set; }
        public int mesInventarioInt { get; set; }
    }
}
