/*
 * Checks ContasPagarReceberAppService and ReparcelamentoAppService end to end. Accounts and
 * payments are sent as JObject payloads shaped like the screen's, and the tests read Parcela,
 * MovimentoContaCorrente and ContaPagarReceber rows back through a fresh MelbeTroContext. Before
 * each test the constructor seeds company 9607 with a supplier, a cash account, a management
 * category and account, and payment method 9607. The Conta and RecebimentoDe150 helpers build the
 * two payload shapes; the second also inserts the instalment it pays. Tests that need their own
 * cash account or receivable use distinct codes so they can share the database.
 */
using System;
using System.Linq;
using MelbeTro.Application;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Tests.Application;
using Newtonsoft.Json.Linq;
using Xunit;
using Entidades = MelbeTro.Domain.Entities;

namespace MelbeTro.Tests.Financeiro
{
    /// <summary>Conta a pagar lançada em parcelas (ContasPagarReceber/IncluirParcelas).</summary>
    [Collection("BancoDados")]
    public class ContasPagarReceberTests
    {
        public ContasPagarReceberTests()
        {
            EmpresaTeste.Criar(9607);
            EmpresaTeste.Pessoa(9607, 960701, "FORNECEDOR LTDA");
            // All seeded rows use code 9607, and the payloads below refer to them by that code.
            // `on conflict do nothing` lets the constructor run again for each test.
            EmpresaTeste.Sql(@"
insert into tipocontacorrente (tcc_id, tcc_descricao, tcc_tipoconta) values (1, 'CAIXA', 1) on conflict do nothing;
insert into contacorrente (ctc_id, emp_id, loc_id, tcc_id, ctc_descricao, ctc_ativo, ctc_dataultimofechamento, ctc_cepagencia) values (9607, 9607, 9607, 1, 'CAIXA', true, {0}, '') on conflict do nothing;
insert into categoriacontagerencial (ctc_id, emp_id, ctc_descricao, ctc_receitadespesa, ctc_ativa) values (9607, 9607, 'DESPESAS', 1, true) on conflict do nothing;
insert into contagerencial (ctg_id, emp_id, ctc_id, ctg_descricao, ctg_ativo) values (9607, 9607, 9607, 'FORNECEDORES', true) on conflict do nothing;
insert into formapagamento (fpg_id, emp_id, fpg_descricao, fpg_ativo, fpg_emiteboleto, fpg_tipopagamento, fpg_principal, fpg_imprimecarne, fpg_tipoavistaaprazo, fpg_padraosistema, fpg_quitacaoantecipacao, fpg_codigo)
  values (9607, 9607, 'DINHEIRO', true, false, 1, false, false, 0, false, false, 1) on conflict do nothing;", DateTime.Today);
        }

        /// <summary>A conta como a tela a envia: da pessoa 960701, na conta gerencial e no caixa 9607, com as parcelas dadas.</summary>
        private static JObject Conta(string documento, PagarReceber pagarReceber, string descricao, object parcelas)
        {
            // ntf_id and nfp_id are null, so the account is not tied to a note, which decides the
            // bar-code format checked below. The instalments are passed through as given, so each
            // test fixes their numbers, values, due dates and payment method.
            return JObject.FromObject(new
            {
                pessoa = new { pes_id = 960701 }, contaGerencial = new { ctg_id = 9607 }, contaCorrente = new { ctc_id = 9607 }, ntf_id = (long?)null, nfp_id = (long?)null,
                cpr_numerodocumento = documento, cpr_numeroparcelas = (int?)null, cpr_pagarreceber = (int)pagarReceber, cpr_observacao = "", prc_periodicidade = (int?)null,
                cpr_intervalodias = 30, cpr_dataprimeiropagamento = DateTime.Today, cpr_descricao = descricao, cpr_datainclusao = DateTime.Now, pessoaAutorizadaId = (long?)null,
                parcelas
            });
        }

        [Fact]
        public void PrimeiraParcelaVencendoHojeSaiDaContaEAsOutrasFicamAbertas()
        {
            // The first instalment is due today and carries payment method 9607. The second, due
            // in thirty days, has none.
            var conta = Conta("NF123", PagarReceber.Pagar, "COMPRA", new[]
            {
                new { prc_numeroparcela = 1, prc_valor = 50m, prc_datavencimento = DateTime.Today, fpg_id = (long?)9607 },
                new { prc_numeroparcela = 2, prc_valor = 50m, prc_datavencimento = DateTime.Today.AddDays(30), fpg_id = (long?)null }
            });

            // IncluirParcelas returns the created account, and its cpr_id is used to find the
            // instalments.
            var cpr = new ContasPagarReceberAppService().IncluirParcelas(9607, conta);

            using (var contexto = new MelbeTroContext())
            {
                var parcelas = contexto.Set<Entidades.Parcela>().Where(p => p.cpr_id == cpr.cpr_id).OrderBy(p => p.prc_numeroparcela).ToList();
                // Only the instalment due today with a payment method is settled at creation; the
                // later one stays open.
                Assert.Equal(new[] { (int)StatusParcela.Liquidada, (int)StatusParcela.ParcelaAberta }, parcelas.Select(p => p.prc_status));
                // Sem nota, o código de barras é o local, a conta e o número da parcela.
                Assert.Equal("00009607" + cpr.cpr_id.ToString().PadLeft(14, '0') + "002", parcelas[1].prc_codigobarras);
                var primeira = parcelas[0].prc_id;
                // Single also requires that settling the first instalment wrote exactly one
                // movement for it. That movement must be the full 50, posted as an exit because
                // the account is payable.
                var movimento = contexto.Set<Entidades.MovimentoContaCorrente>().Single(m => m.prc_id == primeira);
                Assert.Equal(50m, movimento.mcc_valor);
                Assert.Equal((int)TipoMovimentacaoFinanceira.Saida, movimento.mcc_entradasaida);
            }
        }

        [Fact]
        public void ContaAReceberComPrimeiraParcelaPagaNaCriacaoEntraNoCaixa()
        {
            // A single receivable instalment of 150, due today, with payment method 9607.
            var conta = Conta("VENDA1", PagarReceber.Receber, "VENDA", new[] { new { prc_numeroparcela = 1, prc_valor = 150m, prc_datavencimento = DateTime.Today, fpg_id = (long?)9607 } });

            var cpr = new ContasPagarReceberAppService().IncluirParcelas(9607, conta);

            using (var contexto = new MelbeTroContext())
            {
                var parcela = contexto.Set<Entidades.Parcela>().Single(p => p.cpr_id == cpr.cpr_id).prc_id;
                // Same settle-at-creation path as the payable test, but a receivable must post its
                // movement as an entry.
                Assert.Equal((int)TipoMovimentacaoFinanceira.Entrada, contexto.Set<Entidades.MovimentoContaCorrente>().Single(m => m.prc_id == parcela).mcc_entradasaida);
            }
        }

        [Fact]
        public void ParcelaUnicaVencendoHojeSemFormaDePagamentoFicaPaga()
        {
            // No payment method this time: a single instalment due today must be settled even
            // without one.
            var conta = Conta("VENDA2", PagarReceber.Receber, "VENDA", new[] { new { prc_numeroparcela = 1, prc_valor = 80m, prc_datavencimento = DateTime.Today, fpg_id = (long?)null } });
            var app = new ContasPagarReceberAppService();

            // The same payload goes through both inclusion methods. Each call creates its own
            // account, so Single per cpr_id checks each one separately.
            foreach (var cpr in new[] { app.IncluirParcelas(9607, conta), app.IncluirParcelasPdvWeb(9607, conta) })
                using (var contexto = new MelbeTroContext())
                    Assert.Equal((int)StatusParcela.Liquidada, contexto.Set<Entidades.Parcela>().Single(p => p.cpr_id == cpr.cpr_id).prc_status);
        }

        /// <summary>
        /// A parcela de 150 a receber da conta dada (caixa, conta e documento NF com o mesmo código, parcela código * 100 + 1)
        /// e o seu recebimento como a tela o envia, na forma do tipo dado, com os cheques dados.
        /// </summary>
        private static JObject RecebimentoDe150(int codigo, int tipoPagamento, object cheques = null)
        {
            // {0} is today and {1} the code, which SQL || appends to the text. Code 9617 gives
            // account 'CAIXA 9617', document 'NF9617' and instalment 961701.
            EmpresaTeste.Sql(@"
insert into contacorrente (ctc_id, emp_id, loc_id, tcc_id, ctc_descricao, ctc_ativo, ctc_dataultimofechamento, ctc_cepagencia) values ({1}, 9607, 9607, 1, 'CAIXA ' || {1}, true, {0}, '') on conflict do nothing;
insert into contapagarreceber (cpr_id, loc_id, pes_id, cpr_numerodocumento, cpr_numeroparcelas, cpr_pagarreceber, cpr_datainclusao, cpr_estornado) values ({1}, 9607, 960701, 'NF' || {1}, 1, 1, {0}, false) on conflict do nothing;
insert into parcela (prc_id, cpr_id, prc_numeroparcela, prc_valor, prc_datavencimento, prc_status, prc_estornado) values ({1} * 100 + 1, {1}, 1, 150, {0}, 0, false) on conflict do nothing;", DateTime.Today, codigo);
            // valorPago equals valorAReceber, so the payment settles the whole 150. cheques stays
            // null unless a test passes some.
            return JObject.FromObject(new
            {
                valorPago = 150m, valorAReceber = 150m, valorAPagar = (decimal?)null, dataPagamentoRecebimento = DateTime.Now, ctc_id = codigo, ctg_id = 9607, fpg_id = 9607, cpg_id = (long?)null,
                formaPagamento = new { fpg_tipopagamento = tipoPagamento },
                parcelas = new[] { new { cpr_id = codigo, prc_id = codigo * 100 + 1, cpr_numerodocumento = "NF" + codigo, prc_numeroparcela = 1, valorPago = 150m, valorDesconto = 0m, valorJuros = 0m } },
                cheques
            });
        }

        [Fact]
        public void PagamentoEfetuadoEEstornadoDeixaOSaldoComoEstava()
        {
            // Type 1 is the plain payment path, without cheques.
            var pagamento = RecebimentoDe150(9617, 1);
            IContasPagarReceberAppService servico = new ContasPagarReceberAppService();

            Assert.True(servico.EfetuarPagamentoRecebimento(9607, pagamento));
            // Account 9617 is fresh, so its balance reflects only this payment and must be exactly
            // 150.
            Assert.Equal(150m, new ContaCorrenteAppService().ConsultarSaldo(9607, 9617, null, null));
            long movimento;
            using (var contexto = new MelbeTroContext())
                movimento = contexto.Set<Entidades.MovimentoContaCorrente>().Single(m => m.prc_id == 961701).mcc_id;

            Assert.True(servico.EstornarPagamentoRecebimento(movimento));
            // After the reversal the balance must be back to 0, so the reversal offsets the 150
            // rather than leaving it.
            Assert.Equal(0m, new ContaCorrenteAppService().ConsultarSaldo(9607, 9617, null, null));
        }

        /// <summary>Recebimento em cheque cujo cheque vem sem data de emissão: o erro sobe e o movimento já lançado no caixa não fica.</summary>
        [Fact]
        public void RecebimentoComChequeInvalidoNaoDeixaOMovimento()
        {
            // Type 2 sends a cheque whose empty chq_dataemissao cannot be read as a date.
            var pagamento = RecebimentoDe150(9627, 2, new[] { new { ban_id = "001", chq_numero = "000001", chq_dataemissao = "", chq_valor = 150m, pes_id = 960701 } });

            // Record.Exception returns what the call throws, or null if it throws nothing. IsType
            // requires exactly FormatException, not a derived type, so the parse error must reach
            // the caller as it is.
            Assert.IsType<FormatException>(Record.Exception(() => new ContasPagarReceberAppService().EfetuarPagamentoRecebimento(9607, pagamento)));
            using (var contexto = new MelbeTroContext())
                Assert.False(contexto.Set<Entidades.MovimentoContaCorrente>().Any(m => m.prc_id == 962701));
        }

        [Fact]
        public void EstornoDoUnicoPagamentoParcialReabreAParcela()
        {
            // Own cash account, receivable and 150 instalment under code 9618, written out by hand
            // because the payment below is partial.
            EmpresaTeste.Sql(@"
insert into contacorrente (ctc_id, emp_id, loc_id, tcc_id, ctc_descricao, ctc_ativo, ctc_dataultimofechamento, ctc_cepagencia) values (9618, 9607, 9607, 1, 'CAIXA 3', true, {0}, '') on conflict do nothing;
insert into contapagarreceber (cpr_id, loc_id, pes_id, cpr_numerodocumento, cpr_numeroparcelas, cpr_pagarreceber, cpr_datainclusao, cpr_estornado) values (9618, 9607, 960701, 'NF9618', 1, 1, {0}, false) on conflict do nothing;
insert into parcela (prc_id, cpr_id, prc_numeroparcela, prc_valor, prc_datavencimento, prc_status, prc_estornado) values (961801, 9618, 1, 150, {0}, 0, false) on conflict do nothing;", DateTime.Today);
            // 60 of the 150 is paid, both in the total and on the instalment line.
            var pagamento = JObject.FromObject(new
            {
                valorPago = 60m, valorAReceber = 150m, valorAPagar = (decimal?)null, dataPagamentoRecebimento = DateTime.Now, ctc_id = 9618, ctg_id = 9607, fpg_id = 9607, cpg_id = (long?)null,
                formaPagamento = new { fpg_tipopagamento = 1 },
                parcelas = new[] { new { cpr_id = 9618, prc_id = 961801, cpr_numerodocumento = "NF9618", prc_numeroparcela = 1, valorPago = 60m, valorDesconto = 0m, valorJuros = 0m } }
            });
            IContasPagarReceberAppService servico = new ContasPagarReceberAppService();

            Assert.True(servico.EfetuarPagamentoRecebimento(9607, pagamento));
            long movimento;
            using (var contexto = new MelbeTroContext())
            {
                // A payment below the instalment value leaves it partially paid, not settled.
                Assert.Equal((int)StatusParcela.PagamentoParcial, contexto.Set<Entidades.Parcela>().Single(p => p.prc_id == 961801).prc_status);
                // This single 60 movement is the only payment, so reversing it must undo the
                // partial state.
                movimento = contexto.Set<Entidades.MovimentoContaCorrente>().Single(m => m.prc_id == 961801).mcc_id;
            }

            Assert.True(servico.EstornarPagamentoRecebimento(movimento));
            using (var contexto = new MelbeTroContext())
                Assert.Equal((int)StatusParcela.ParcelaAberta, contexto.Set<Entidades.Parcela>().Single(p => p.prc_id == 961801).prc_status);
        }

        [Fact]
        public void ContaAReceberVaiParaODownloadDoPdv()
        {
            // Three instalments of 40 fall due at 30, 60 and 90 days. The first payment date is
            // also 30 days ahead, so nothing is settled at creation.
            var conta = JObject.FromObject(new
            {
                pessoa = new { pes_id = 960701 }, contaGerencial = new { ctg_id = 9607 }, contaCorrente = new { ctc_id = 9607 }, ntf_id = (long?)null, nfp_id = (long?)null,
                cpr_numerodocumento = "V-9", cpr_numeroparcelas = (int?)null, cpr_pagarreceber = (int)PagarReceber.Receber, cpr_observacao = "", prc_periodicidade = (int?)null,
                cpr_intervalodias = 30, cpr_dataprimeiropagamento = DateTime.Today.AddDays(30), cpr_descricao = "VENDA", cpr_datainclusao = DateTime.Now, pessoaAutorizadaId = (long?)null,
                parcelas = new[] { 1, 2, 3 }.Select(n => new { prc_numeroparcela = n, prc_valor = 40m, prc_datavencimento = DateTime.Today.AddDays(30 * n), fpg_id = (long?)null })
            });
            var cpr = new ContasPagarReceberAppService().IncluirParcelas(9607, conta);

            // O que o PDV pede ao listar as parcelas do cliente (ContasPagarReceber/DownloadDados?codigoPessoa=).
            var contas = new ContasPagarReceberAppService().DownloadDados(9607, 9607, 960701).Cast<MelbeTro.Domain.DTO.PdvSincro.ContaPagarReceberDTO>().ToList();
            // cpr_valorpagarreceber is the account total, 3 × 40 = 120.
            Assert.Equal(120m, contas.Single(c => c.cpr_id == cpr.cpr_id).cpr_valorpagarreceber);
        }

        [Fact]
        public void PrimeiroReparcelamentoGanhaONumeroR1()
        {
            // Receivable 9619 with one open 100 instalment, which the reparcelamento replaces.
            EmpresaTeste.Sql(@"
insert into contapagarreceber (cpr_id, loc_id, pes_id, cpr_numerodocumento, cpr_numeroparcelas, cpr_pagarreceber, cpr_datainclusao, cpr_estornado) values (9619, 9607, 960701, 'NF9619', 1, 2, {0}, false) on conflict do nothing;
insert into parcela (prc_id, cpr_id, prc_numeroparcela, prc_valor, prc_datavencimento, prc_status, prc_estornado) values (961901, 9619, 1, 100, {0}, 0, false) on conflict do nothing;", DateTime.Today);
            // Two new 50 instalments replace the old 100. cpr_numerodocumento is empty, so the
            // service must assign the number itself.
            var dados = JObject.FromObject(new
            {
                pessoa = new { pes_id = 960701 }, contaGerencial = new { ctg_id = 9607 }, contaCorrente = new { ctc_id = 9607 }, ntf_id = (long?)null, nfp_id = (long?)null,
                cpr_numerodocumento = "", cpr_numeroparcelas = (int?)null, cpr_pagarreceber = (int)PagarReceber.Receber, cpr_observacao = "", prc_periodicidade = (int?)null,
                cpr_intervalodias = 30, cpr_dataprimeiropagamento = DateTime.Today.AddDays(30), cpr_descricao = "REPARCELAMENTO", cpr_datainclusao = DateTime.Now, pessoaAutorizadaId = (long?)null,
                parcelas = new[] { 1, 2 }.Select(n => new { prc_numeroparcela = n, prc_valor = 50m, prc_datavencimento = DateTime.Today.AddDays(30 * n), fpg_id = (long?)null }),
                parcelasAntigas = new[] { new { prc_id = 961901, cpr_id = 9619, valorOriginal = 100m, valorQuitado = 0m, valorJuros = 0m } }
            });

            // Reparcelar must succeed with the old instalment and the two new ones.
            Assert.True(new ReparcelamentoAppService().Reparcelar(9607, dados));
            using (var contexto = new MelbeTroContext())
            {
                // The old instalment is marked as reparcelled rather than paid or removed.
                Assert.Equal((int)StatusParcela.Reparcelada, contexto.Set<Entidades.Parcela>().Single(p => p.prc_id == 961901).prc_status);
                // Assert.Single needs exactly one account with document R00000001 in the whole
                // table, because the query filters by document number alone.
                Assert.Single(contexto.Set<Entidades.ContaPagarReceber>().Where(c => c.cpr_numerodocumento == "R00000001"));
            }
        }
    }
}
