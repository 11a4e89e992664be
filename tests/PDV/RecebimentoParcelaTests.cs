/*
 * Tests receiving parcels at the PDV register: receipt numbering from the PDV's counter and the
 * ERP upload queue, a full rollback when one parcel is not stored locally, and refused card
 * payments through TEF and through a local payment server. It also covers storing a card brand
 * with the acquirer CNPJ and a card receipt. The constructor stores PDV 4 with last receipt 41,
 * empty company parameters and cash form 1. Pagamento builds the dictionary that
 * ConfirmarRecebimentoParcela reads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Web.Script.Serialization;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Enum;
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
    /// Recebimento de parcelas no caixa: cada pagamento ganha o seu recibo numerado pelo PDV, e o cartão pelo TEF
    /// recusado não vira pagamento.
    /// </summary>
    [Collection("BancoDadosLocal")]
    public class RecebimentoParcelaTests : PdvLogadoTemporario
    {
        /// <summary>
        /// pdv_nroultimorecibo 41 is the last number used, so the next receipts are expected to be
        /// 42 and 43.
        /// </summary>
        public RecebimentoParcelaTests()
            : base(new Pdv { pdv_id = 4, emp_id = 1, loc_id = 2, ctc_id = 9, pdv_nroultimorecibo = 41 })
        {
            var bd = new BancoDados();
            new RepositorioBase<ParametrosEmpresa>(bd).Incluir(new ParametrosEmpresa { emp_id = 1 });
            new RepositorioBase<FormaPagamento>(bd).Incluir(new FormaPagamento { fpg_id = 1, fpg_descricao = "DINHEIRO", fpg_ativo = true, fpg_tipopagamento = 1 });
        }

        /// <summary>
        /// Builds a one-parcel payment of valorPago on a parcel of 100, of which valorQuitado is
        /// already paid. The numbers are joined into the JSON text as they print.
        /// </summary>
        private static Dictionary<string, object> Pagamento(int idCliente, Parcela parcela, decimal valorQuitado, decimal valorPago)
        {
            return new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(
                "{ formaPagamento: { fpg_id: 1 }, condicaoPagamento: null, cliente: { Id: " + idCliente + " }, imprimirComprovantes: false, valorPago: " + valorPago + "," +
                " parcelas: [ { parcelaId: " + parcela.Id + ", prc_id: " + parcela.prc_id + ", prc_valor: 100, valorOriginal: 100, valorQuitado: " + valorQuitado + ", valorPago: " + valorPago + "," +
                " prc_numeroparcela: 1, prc_datavencimento: '" + DateTime.Today.ToString("yyyy-MM-dd") + "', cpr_numerodocumento: 'V-1' } ] }");
        }

        [Fact]
        public void CadaRecebimentoGeraUmReciboNumeradoPeloPdv()
        {
            new ControleCaixaAppService().AbrirCaixa(0m);
            var cliente = new RepositorioBase<Cliente>(new BancoDados()).Incluir(new Cliente { pes_nome = "ANA SOUZA", pes_id = 88 });
            var parcela = new RepositorioBase<Parcela>(new BancoDados()).Incluir(new Parcela { prc_id = 55, prc_valor = 100m, prc_numeroparcela = 1, prc_datavencimento = DateTime.Today });
            var parcelaAppService = new ParcelaAppService();

            // First 60 of the 100, then the remaining 40 with 60 already paid; each call must
            // create its own receipt.
            Assert.True(parcelaAppService.ConfirmarRecebimentoParcela(Pagamento(cliente.Id.Value, parcela, 0m, 60m)));
            Assert.True(parcelaAppService.ConfirmarRecebimentoParcela(Pagamento(cliente.Id.Value, parcela, 60m, 40m)));

            var recibos = new RepositorioBase<Recibo>(new BancoDados()).ListarTodos().OrderBy(r => r.Id).ToList();
            // 41 + 1 = 42, then 42 + 1 = 43, and the PDV row keeps 43 as its last number.
            Assert.Equal(new[] { "42", "43" }, recibos.Select(r => r.rec_numero));
            Assert.Equal(43, new RepositorioBase<Pdv>(new BancoDados()).ListarTodos().Single().pdv_nroultimorecibo);
            var movimentos = new RepositorioBase<MovimentoCaixa>(new BancoDados()).Consultar(m => m.prc_id == 55).OrderBy(m => m.Id).ToList();
            // Each movement points to its own receipt, in the same order.
            Assert.Equal(recibos.Select(r => r.Id), movimentos.Select(m => m.ReciboId));
            Assert.Equal((int)StatusParcela.Liquidada, new RepositorioBase<Parcela>(new BancoDados()).BuscarPorId(parcela.Id).prc_status);

            // O recibo vai ao ERP com o recebimento (fila de envio).
            var envio = new RepositorioBase<SincronizacaoDadosPendentes>(new BancoDados()).ListarTodos().OrderBy(s => s.Id).Last();
            // The last queued upload belongs to the second payment. It carries receipt 43 and
            // pes_id 88, the client's ERP id rather than its local Id.
            Assert.Equal("ContasPagarReceber/RecebimentoParcelasPDVNew", envio.url);
            var conteudo = JObject.Parse(envio.conteudo);
            Assert.Equal("43", (string)conteudo["recibo"]["rec_numero"]);
            Assert.Equal(88, (long)conteudo["pes_id"]);

            // O ERP, que ainda não viu estes recibos, não faz o PDV voltar a numeração.
            using (new ApiErpLocal(System.Net.HttpStatusCode.OK, "{\"pdv_ativado\":true,\"pdv_nroultimadav\":null,\"pdv_nroultimorecibo\":41,\"ser_idnfe\":null}"))
                Assert.True(new SetupPdvAppService().VerificaPdvLiberado());
            // The ERP answered 41, lower than the local 43, and the counter is not lowered, so 42
            // and 43 cannot be issued twice.
            Assert.Equal(43, new RepositorioBase<Pdv>(new BancoDados()).ListarTodos().Single().pdv_nroultimorecibo);
        }

        /// <summary>Uma parcela do pagamento que não está no PDV desfaz o recebimento todo: nada fica gravado para a nova tentativa.</summary>
        [Fact]
        public void RecebimentoComParcelaQueNaoEstaNoPdvNaoGravaNada()
        {
            new ControleCaixaAppService().AbrirCaixa(0m);
            var cliente = new RepositorioBase<Cliente>(new BancoDados()).Incluir(new Cliente { pes_nome = "ANA SOUZA", pes_id = 88 });
            var parcela = new RepositorioBase<Parcela>(new BancoDados()).Incluir(new Parcela { prc_id = 55, prc_valor = 100m, prc_numeroparcela = 1, prc_datavencimento = DateTime.Today });
            // The first parcel is valid and stored locally; parcelaId 999 is not in the local
            // database.
            var pagamento = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(
                "{ formaPagamento: { fpg_id: 1 }, condicaoPagamento: null, cliente: { Id: " + cliente.Id + " }, imprimirComprovantes: false, valorPago: 200, parcelas: [" +
                " { parcelaId: " + parcela.Id + ", prc_id: 55, valorOriginal: 100, valorQuitado: 0, valorPago: 100, prc_numeroparcela: 1, prc_datavencimento: '" + DateTime.Today.ToString("yyyy-MM-dd") + "', cpr_numerodocumento: 'V-1' }," +
                " { parcelaId: 999, prc_id: 999, valorOriginal: 100, valorQuitado: 0, valorPago: 100, prc_numeroparcela: 2, prc_datavencimento: '" + DateTime.Today.AddDays(30).ToString("yyyy-MM-dd") + "', cpr_numerodocumento: 'V-1' } ] }");

            Assert.False(new ParcelaAppService().ConfirmarRecebimentoParcela(pagamento));

            // Nothing from the valid parcel is kept: no receipt, no movement, no partial paid
            // amount, and the counter is still 41.
            Assert.Empty(new RepositorioBase<Recibo>(new BancoDados()).ListarTodos());
            Assert.Empty(new RepositorioBase<MovimentoCaixa>(new BancoDados()).Consultar(m => m.prc_id == 55).ToList());
            Assert.Null(new RepositorioBase<Parcela>(new BancoDados()).BuscarPorId(parcela.Id).prc_valorquitadoparcial);
            Assert.Equal(41, new RepositorioBase<Pdv>(new BancoDados()).ListarTodos().Single().pdv_nroultimorecibo);
        }

        [Fact]
        public void CartaoRecusadoPeloTefNaoPagaAParcela()
        {
            var cultura = Thread.CurrentThread.CurrentCulture;
            // Runs under pt-BR, restored in finally, while the amount below is passed as text with
            // a dot.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
            try
            {
                // The refusal comes back as a result with no card data and vPag 0.
                var pagamento = new ParcelaAppService().RecebimentoParcelaTef("50.00");

                Assert.Null(pagamento.card);
                Assert.Equal(0m, pagamento.vPag);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = cultura;
            }
        }

        [Fact]
        public void CartaoRecusadoPeloPayerNaoGuardaIntegracao()
        {
            using (var payer = new PayerServer.ServidorPayer("http://localhost:6060/"))
            {
                payer.Iniciar();
                var payerAppService = new PayerPagamentoAppService();

                // EfetuarPagamento only starts the payment on the local server and returns command
                // "payment". ConsultarPagamento then reads the outcome.
                Assert.Equal("payment", payerAppService.EfetuarPagamento("{\"value\":50,\"paymentMethod\":\"CARD\",\"paymentType\":\"CREDIT\",\"installments\":\"1\"}").command);
                var resposta = payerAppService.ConsultarPagamento();

                Assert.Equal("REJECTED", resposta.statusTransaction);
                // A rejected transaction carries no Id and leaves no IntegraPagto row behind.
                Assert.Null(resposta.Id);
                Assert.Empty(new RepositorioBase<IntegraPagto>(new BancoDados()).ListarTodos());
            }
        }

        [Fact]
        public void CartaoGuardaBandeiraComCnpjEDataDeLancamento()
        {
            var bd = new BancoDados();
            new RepositorioBase<BandeiraCartao>(bd).Incluir(new BandeiraCartao { bnd_id = 1, bnd_nome = "VISA", bnd_tbandnfe = 1 });
            new RepositorioBase<BandeiraCartao>(bd).Incluir(new BandeiraCartao { bnd_id = 7, bnd_nome = "HIPER CARD", bnd_tbandnfe = 7 });
            new RepositorioBase<FormaPagamento>(bd).Incluir(new FormaPagamento { fpg_id = 3, fpg_descricao = "CARTAO", fpg_ativo = true, fpg_tipopagamento = 3 });

            // The name sent is HIPERCARD while the stored brand is "HIPER CARD", and the expected
            // match is brand 7, not VISA.
            var bandeira = new BandeiraCartaoEmpresaAppService().Incluir("HIPERCARD", "01425787000104");
            Assert.Equal(7, bandeira.bnd_id);
            // The new brand record is queued for the ERP with the acquirer CNPJ in
            // bce_cnpjcredenciadora.
            Assert.Equal("01425787000104", (string)JObject.Parse(new RepositorioBase<SincronizacaoDadosPendentes>(new BancoDados()).ListarTodos().Last().conteudo)["bce_cnpjcredenciadora"]);

            var recebimentos = new JavaScriptSerializer().Deserialize<List<Dictionary<string, object>>>(
                "[ { bce_id: " + bandeira.bce_id + ", rcc_parcelarecebimento: 1, rcc_valor: 50, rcc_nsu: '123', rcc_previsaorecebimento: '" + DateTime.Today.AddDays(30).ToString("yyyy-MM-dd") + "' } ]");
            var recebimento = Assert.Single(new RecebimentoCartaoAppService().Incluir(recebimentos, 3, null));
            // The expected receipt date is 30 days ahead, yet the launch date must be today.
            Assert.Equal(DateTime.Today, recebimento.rcc_datalancamento?.Date);
        }
    }
}
