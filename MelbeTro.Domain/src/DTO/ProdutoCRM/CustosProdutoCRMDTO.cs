/*
 * Groups the result shapes for a product's CRM view: cost figures, the last purchase or sale,
 * conditional sales, stock movements, invoices, purchase orders and orders.
 */
using System;

namespace MelbeTro.Domain.DTO.ProdutoCRM
{
    public class CustosProdutoCRMDTO
    {
        /// <summary>
        /// Each cost is nullable, so any one of them can be absent on its own.
        /// </summary>
        public decimal? pre_valorcustomedio { get; set; }
        public decimal? pre_custoultimacompra { get; set; }
        public decimal? pre_custocomicms { get; set; }
        public decimal? pre_custosemicms { get; set; }
        public decimal? pre_valorcustoinformado { get; set; }

    }

    /// <summary>
    /// Carries an item total and a quantity but no unit price.
    /// </summary>
    public class DadosUltimaCompraVendaCRMDTO
    {
        public long ntf_numero { get; set; }
        public DateTime ntf_dataemissao { get; set; }
        public decimal totalItem { get; set; }
        public decimal nfi_qtde { get; set; }

    }

    public class CondicionalDTO
    {
        public long codigoCondicional { get; set; }
        public string numeroCondicional { get; set; }
        public DateTime dataCondicional { get; set; }
        public decimal valorTotal { get; set; }
        public string nomeCliente { get; set; }
    }

    public class MovimentoEstoqueDTO
    {
        public long codigoMovimento { get; set; }
        public string codigoLocal { get; set; }
        public long numeroNota { get; set; }
        public string ser_serie { get; set; }
        public DateTime dataPosicao { get; set; }
        public string ope_descricao { get; set; }
        /// <summary>
        /// The record type appears twice, as this string and as the int pre_tiporegistro.
        /// </summary>
        public string tipoRegistro { get; set; }
        public int pre_tiporegistro { get; set; }
        public long codigoProduto { get; set; }
        public string descricaoProduto { get; set; }
        /// <summary>
        /// Quantity and value fields are non-nullable decimals, so an unset figure reads as zero.
        /// </summary>
        public decimal quantidade { get; set; }
        public decimal vlrUnitario { get; set; }
        public decimal vlrTotalItem { get; set; }
        public decimal vlrCustoUltimaCompra { get; set; }
        public string pes_nome { get; set; }
    }

    public class NotaFiscalDTO
    {
        public long codigoNota { get; set; }
        public long numeroNota { get; set; }
        public string pessoaNome { get; set; }
        public DateTime dataEmissao { get; set; }
        /// <summary>
        /// Emission and inclusion dates are kept as two separate values.
        /// </summary>
        public DateTime dataInclusao { get; set; }
        public decimal valorTotal { get; set; }
    }
    public class OrdemCompraDTO
    {
        public long codigoOrdemCompra { get; set; }
        public DateTime dataOrdemCompra { get; set; }
        public string nomeFornecedor { get; set; }
        public decimal valorTotal { get; set; }
    }

    public class PedidoDTO
    {
        /// <summary>
        /// Orders carry both a code and a number, each a long.
        /// </summary>
        public long codigoPedido { get; set; }
        public long numeroPedido { get; set; }
        public DateTime dataPedido{ get; set; }
        public decimal valorTotal { get; set; }
        public string pessoaNome { get; set; }
    }

}
