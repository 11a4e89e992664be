/*
 * Tests the NFC-e sale that the desktop till builds in its local database. The constructor seeds
 * two active products before each test. The test adds two items, applies a sale-wide discount and
 * pays in cash for more than the total. The nested subclass reads the protected _infNFe so the
 * test can check how the discount was split and how much change came back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.AppServices.DocumentosFiscais;
using MelbeTro.PDV.Desktop.DTO;
using Xunit;
using MelbeTro.Tests.DataLocal;

namespace MelbeTro.Tests.PDV
{
    /// <summary>
    /// A venda em montagem (DocumentoFiscalNfce): itens, desconto rateado pela quantidade e troco do pagamento.
    /// </summary>
    [Collection("BancoDadosLocal")]
    public class VendaTests : BancoDadosLocalTemporario
    {
        /// <summary>
        /// Subclassing is the only way the test reaches _infNFe. It adds read-only views and no
        /// behaviour.
        /// </summary>
        private class Venda : DocumentoFiscalNfce
        {
            public decimal? Troco => _infNFe.pag.vTroco;
            /// <summary>
            /// An item without a discount reads as 0, so the sequence always has one entry per
            /// item, in item order.
            /// </summary>
            public IEnumerable<decimal> DescontoPorItem => _infNFe.det.Select(d => d.prod.vDesc ?? 0);
        }

        /// <summary>
        /// AdicionaItem looks these products up by pro_id, so ids 10 and 11 must match the ids
        /// passed to Item.
        /// </summary>
        public VendaTests()
        {
            var produtos = new RepositorioBase<Produto>(new BancoDados());
            produtos.Incluir(new Produto { pro_id = 10, pro_codigo = 10, pro_descricao = "CAMISETA", pro_ncm = "61091000", ump_id = "UN", pro_ativo = true });
            produtos.Incluir(new Produto { pro_id = 11, pro_codigo = 11, pro_descricao = "MEIA", pro_ncm = "61159500", ump_id = "UN", pro_ativo = true });
        }

        /// <summary>
        /// Gives the dictionary shape AdicionaItem reads. Per-item discount, freight and other
        /// charges start at zero, so only the sale-wide discount changes the total.
        /// </summary>
        private static Dictionary<string, object> Item(int nItem, long proId, decimal quantidade, decimal valorUnitario)
        {
            return new Dictionary<string, object>
            {
                { "nItem", nItem }, { "pro_id", proId }, { "ean", "" }, { "quantidade", quantidade }, { "valorUnitario", valorUnitario },
                { "vlrDesconto", 0m }, { "vlrFrete", 0m }, { "vlrOutro", 0m }
            };
        }

        [Fact]
        public void DescontoRateadoETrocoDoPagamento()
        {
            var venda = new Venda();
            Assert.True(venda.AdicionaItem(Item(1, 10, 2, 30m)).Sucesso);
            Assert.True(venda.AdicionaItem(Item(2, 11, 1, 20m)).Sucesso);

            // There are 3 units in all, so the 10.00 discount is split by quantity: 2/3 × 10 =
            // 6.67 goes to item 1 and 1/3 × 10 = 3.33 to item 2. The total of 60 + 20 = 80 drops
            // to 70, so paying 100 leaves 30 in change.
            venda.AplicaDescontoVenda("10");
            venda.AplicarFormaPagamentoDTO(new DadosFormaPagamentoDTO { valorPago = 100m, formaPagamento = new FormaPgto { fpg_tipopagamento = 1 } });

            Assert.Equal(new[] { 6.67m, 3.33m }, venda.DescontoPorItem.ToArray());
            Assert.Equal(30m, venda.Troco);
            Assert.Equal(2, venda.QuantidadeItensCupom());
            Assert.Equal(1, venda.QuantidadeFormasPagamentoCupom());
        }
    }
}
