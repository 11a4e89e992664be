/*
 * Tests the documents a PDV records without the ERP: orçamento, pedido, venda condicional and
 * pré-venda. The base class logs in PDV 4 with cash-register number 3. The constructor stores a
 * client whose local Id differs from its cli_id (77) and pes_id (88), so each test can check which
 * of them goes into the stored and sent data. Numbers are built from the local Id, the register
 * number and a letter. Anything meant for the ERP is checked as the latest row in the
 * SincronizacaoDadosPendentes send queue.
 */
using System;
using System.Linq;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop;
using MelbeTro.PDV.Desktop.AppServices;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.Tests.DataLocal;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MelbeTro.Tests.PDV
{
    /// <summary>
    /// Orçamento, pedido, venda condicional e pré-venda lançados no PDV (sem o ERP): ficam no banco local com o número
    /// do PDV, e o que vai ao ERP espera na fila de envio.
    /// </summary>
    [Collection("BancoDadosLocal")]
    public class OrcamentoPedidoCondicionalTests : PdvLogadoTemporario
    {
        private readonly Cliente _cliente;

        public OrcamentoPedidoCondicionalTests()
            : base(new Pdv { pdv_id = 4, emp_id = 1, loc_id = 2, NroCaixa = 3 })
        {
            _cliente = new RepositorioBase<Cliente>(new BancoDados()).Incluir(new Cliente { pes_nome = "ANA SOUZA", pes_id = 88, cli_id = 77 });
        }

        /// <summary>
        /// The newest queued send, taken by highest Id.
        /// </summary>
        private static SincronizacaoDadosPendentes UltimoEnvio()
        {
            return new RepositorioBase<SincronizacaoDadosPendentes>(new BancoDados()).ListarTodos().OrderBy(s => s.Id).Last();
        }

        [Fact]
        public void OrcamentoGuardaItensEEsperaEnvio()
        {
            var orcamento = new OrcamentoAppService().Incluir(
                "{\"ClienteId\":" + _cliente.Id + ",\"ven_id\":5,\"orc_datainclusao\":\"2026-12-14T10:00:00\",\"orc_datavalidade\":\"2026-12-24T10:00:00\"," +
                "\"itens\":[{\"pro_id\":10,\"pro_descricao\":\"CAMISETA\",\"oit_qtde\":3,\"oit_valorunitario\":10,\"oit_desconto\":2}]," +
                "\"formasPagamento\":[{\"orf_pagamento\":1,\"fpg_id\":1,\"cpg_id\":2,\"orf_valortotal\":28,\"orf_numeroparcelas\":1}]}");

            // The number is the local Id, followed by register number 3 and the letter P.
            Assert.Equal(orcamento.Id + "3P", orcamento.orc_numero);
            // The responsible person is set by the service, not by the JSON.
            Assert.Equal("MARIA", orcamento.orc_responsavelorcamento);
            Assert.Single(new RepositorioBase<OrcamentoItem>(new BancoDados()).Consultar(i => i.idOrcamento == orcamento.Id).ToList());
            var envio = UltimoEnvio();
            Assert.Equal("Orcamento/IncluirOrcamento", envio.url);
            var conteudo = JObject.Parse(envio.conteudo);
            // The queued payload uses the client's cli_id (77), not its local Id.
            Assert.Equal(77, (long)conteudo["cli_id"]);
            // The item total is 3 × 10 − 2 discount = 28.
            Assert.Equal(28m, (decimal)conteudo["itensOrcamento"][0]["oit_valortotal"]);
            Assert.Equal(1, (long)conteudo["fatura"][0]["fpg_id"]);
            Assert.Equal(2, (long)conteudo["fatura"][0]["cpg_id"]);
        }

        [Fact]
        public void PedidoGuardaItensComFreteRateadoEVaiInteiroAoErp()
        {
            var bd = new BancoDados();
            // An active order status 1 is stored, and the test expects new orders to take it.
            new RepositorioBase<StatusPedido>(bd).Incluir(new StatusPedido { stp_id = 1, stp_ativo = true });
            foreach (var produto in new long[] { 10, 11, 12 })
                new RepositorioBase<Produto>(bd).Incluir(new Produto { pro_id = produto, pro_descricao = "PRODUTO " + produto });
            var pedidoAppService = new PedidoAppService();
            // Builds the same order JSON with a choice of second product, so the two orders can be
            // told apart by item.
            Func<long, string> pedidoJson = segundoProduto =>
                "{\"ClienteId\":" + _cliente.Id + ",\"cli_id\":77,\"ven_id\":5,\"ped_datainclusao\":\"2026-12-14T10:00:00\",\"valorFrete\":10," +
                "\"itens\":[{\"pro_id\":10,\"quantidade\":1,\"valorUnitario\":60,\"valorTotalItem\":60,\"pdi_valoricms\":0}," +
                "{\"pro_id\":" + segundoProduto + ",\"quantidade\":2,\"valorUnitario\":20,\"valorTotalItem\":40,\"pdi_valoricms\":0}]," +
                "\"formasPagamento\":[{\"fpg_id\":1,\"cpg_id\":2,\"valorPagamento\":110}]}";
            Assert.True(pedidoAppService.Incluir(pedidoJson(11)));
            Assert.True(pedidoAppService.Incluir(pedidoJson(12)));

            // The first order by Id is the one whose second product is 11.
            var pedido = new RepositorioBase<Pedido>(new BancoDados()).ListarTodos().OrderBy(p => p.Id).First();
            Assert.Equal(pedido.Id + "3P", pedido.ped_numero);
            Assert.Equal(1, pedido.stp_id);
            var fretes = new RepositorioBase<PedidoItem>(new BancoDados()).Consultar(i => i.PedidoId == pedido.Id).OrderBy(i => i.pdi_numeroitem).Select(i => i.pdi_valorfrete).ToList();
            // The freight of 10 is split by item value: 60/100 × 10 = 6 and 40/100 × 10 = 4.
            Assert.Equal(new decimal?[] { 6m, 4m }, fretes);
            // Each listed order totals 100 in items + 10 freight = 110.
            Assert.All(JArray.Parse(pedidoAppService.ListarTodos(null, null)), p => Assert.Equal(110m, (decimal)p["valorTotalPedido"]));
            var aberto = JObject.Parse(pedidoAppService.RetornaPedido(pedido.Id.Value));
            Assert.Equal(new long[] { 10, 11 }, aberto["itens"].Select(i => (long)i["pro_id"]));
            Assert.Equal(110m, (decimal)Assert.Single(aberto["formasPagamento"])["pfp_valor"]);
            // A busca só com a data inicial, e com o cliente e o vendedor.
            Assert.Equal(2, JArray.Parse(pedidoAppService.Buscar("{\"dataInicial\":\"2026-12-14\",\"dataFinal\":null,\"cli_id\":\"77\",\"ven_id\":\"5\"}")).Count);

            using (var erp = new ApiErpLocal(System.Net.HttpStatusCode.OK, "{\"ped_id\":501}"))
            {
                Assert.True(pedidoAppService.EnviarPedidoMelbetro(pedido.Id.Value));
                // Splitting into three parts on spaces separates the method, the path and the JSON
                // body.
                var enviado = JObject.Parse(erp.Recebidos.Single().Split(new[] { ' ' }, 3)[2]);
                Assert.Equal(new long[] { 10, 11 }, enviado["itensPedido"].Select(i => (long)i["pro_id"]));
                Assert.Equal(1, (long)enviado["fatura"][0]["fpg_id"]);
                Assert.Equal(2, (long)enviado["fatura"][0]["cpg_id"]);
                // The order is sent with the client's person (88) and user 7.
                Assert.Equal(88, (long)enviado["pes_id"]);
                Assert.Equal(7, (long)enviado["usu_id"]);

                // Os pedidos ainda não enviados, em lote: com o operador logado, sem transportadora e a pessoa do cliente, como o
                // pedido avulso; aceito, não fica na fila (que o mandaria de novo).
                Assert.True(pedidoAppService.EnviarPedidosMelbetro());
                var lote = JObject.Parse(erp.Recebidos.Last().Split(new[] { ' ' }, 3)[2]);
                Assert.Equal(7, (long)lote["usu_id"]);
                Assert.Equal(JTokenType.Null, lote["trn_id"].Type);
                Assert.Equal(88, (long)lote["pes_id"]);
                // The send queue ends up empty.
                Assert.Equal(0, new RepositorioBase<SincronizacaoDadosPendentes>(new BancoDados()).TotalRegistros());
            }
        }

        [Fact]
        public void CondicionalGuardaOsProdutosLevadosEEsperaEnvio()
        {
            var retorno = new VendaCondicionalAppService().Incluir(
                "{\"vnc_prazoretorno\":\"2026-12-20T18:00:00\",\"vnc_levarparacliente\":false,\"vnc_observacao\":\"provar\",\"clitelefone\":\"11999990000\"," +
                "\"vendedor\":{\"ven_id\":5},\"cliente\":{\"Id\":" + _cliente.Id + ",\"cli_id\":77,\"pes_nome\":\"ANA SOUZA\"}," +
                "\"produto\":[{\"pro_id\":10,\"vci_sequencia\":1,\"vci_quantidade\":2,\"vci_valorun\":59.9}]}");

            Assert.NotNull(retorno);
            var venda = new RepositorioBase<VendaCondicional>(new BancoDados()).ListarTodos().Single();
            // Conditional-sale numbers end in register number 3 and the letter N.
            Assert.Equal(venda.Id + "3N", venda.vnc_numero);
            Assert.Equal(2m, new RepositorioBase<VendaCondicionalItem>(new BancoDados()).Consultar(i => i.VendaCondicionalId == venda.Id).Single().vci_quantidade);
            var envio = UltimoEnvio();
            Assert.Equal("VendaCondicional/Incluir", envio.url);
            Assert.Equal(venda.vnc_numero, (string)JObject.Parse(envio.conteudo)["vnc_numero"]);
        }

        [Fact]
        public void PreVendaSaiDasPendentesQuandoFaturada()
        {
            var preVenda = new RepositorioBase<PreVenda>(new BancoDados()).Incluir(new PreVenda { numeroPreVenda = "15", cli_nome = "ANA SOUZA", usu_id = 7, pre_valor = 59.9m, pre_datahora = DateTime.Now });
            new RepositorioBase<PreVendaItem>(new BancoDados()).Incluir(new PreVendaItem { IdPreVenda = preVenda.Id, pro_id = 10, pri_qtde = 1, pri_valorunitario = 59.9m });
            var preVendaAppService = new PreVendaAppService();

            // The true argument lists only pending pre-sales. The item count comes from the stored
            // PreVendaItem rows.
            var pendentes = JArray.Parse(preVendaAppService.ListarTodos(null, null, true));
            Assert.Equal("15", (string)pendentes.Single()["numeroPreVenda"]);
            Assert.Equal(1, (int)pendentes.Single()["quantidadeItens"]);

            // Setting status 33 stores that value as the pre-sale's notaFiscalId and removes it
            // from the pending list.
            preVendaAppService.EditarStatus(preVenda.Id.Value, 33);

            Assert.Empty(JArray.Parse(preVendaAppService.ListarTodos(null, null, true)));
            Assert.Equal(33, new RepositorioBase<PreVenda>(new BancoDados()).BuscarPorId(preVenda.Id).notaFiscalId);
        }
    }
}
