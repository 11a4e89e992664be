/*
 * Checks how ContaCorrenteAppService and MovimentoContaCorrenteAppService compute account balances
 * and list movements from the shared test database. Before each test the constructor seeds cash
 * account 9602 with a closing of 100 dated yesterday and three movements dated now: 50 in, 20 out,
 * and 999 flagged as not moving cash. Tests that need other accounts insert them under new codes
 * of company 9602. `on conflict do nothing` keeps the repeated seeding from failing.
 */
using System;
using System.Linq;
using MelbeTro.Application;
using MelbeTro.Tests.Application;
using Xunit;

namespace MelbeTro.Tests.Financeiro
{
    /// <summary>Saldo de uma conta corrente: o último fechamento mais as entradas menos as saídas depois dele (ContaCorrente/RetornaSaldoPdv).</summary>
    [Collection("BancoDados")]
    public class ContaCorrenteTests
    {
        public ContaCorrenteTests()
        {
            EmpresaTeste.Criar(9602);
            // Here mcc_entradasaida 2 is an entry and 1 an exit. The 999 row has
            // mcc_naomovimentacaixa set, and the balance and listing tests expect it to be left
            // out.
            EmpresaTeste.Sql(@"
insert into tipocontacorrente (tcc_id, tcc_descricao, tcc_tipoconta) values (1, 'CAIXA', 1) on conflict do nothing;
insert into contacorrente (ctc_id, emp_id, loc_id, tcc_id, ctc_descricao, ctc_ativo, ctc_dataultimofechamento, ctc_cepagencia) values (9602, 9602, 9602, 1, 'CAIXA PDV', true, {0}, '') on conflict do nothing;
insert into saldoscontacorrente (scc_id, ctc_id, scc_datahora, scc_saldo) values (9602, 9602, {0}, 100) on conflict do nothing;
insert into movimentocontacorrente (mcc_id, ctc_id, loc_id, mcc_datahora, mcc_valor, mcc_entradasaida, mcc_conciliado, mcc_estornado, mcc_naomovimentacaixa) values
  (960201, 9602, 9602, {1}, 50, 2, false, false, false), (960202, 9602, 9602, {1}, 20, 1, false, false, false),
  (960203, 9602, 9602, {1}, 999, 2, false, false, true) on conflict do nothing;", DateTime.Today.AddDays(-1), DateTime.Now);
        }

        [Fact]
        public void SaldoEhOFechamentoMaisEntradasMenosSaidas()
        {
            var conta = new ContaCorrenteAppService().RetornaSaldoPdv(9602, 9602, 9602).Single();

            // 100 + 50 (entrada) - 20 (saída); o movimento que não movimenta caixa fica de fora.
            Assert.Equal(130m, conta.saldo);
        }

        [Fact]
        public void FechamentoNoDiaDoPrimeiroMovimentoNaoEscondeOsLancamentosSeguintes()
        {
            // Account 9612 gets an early last-closing date and a 500 entry dated at midnight
            // today, the same day the saldo below is built.
            EmpresaTeste.Sql(@"
insert into contacorrente (ctc_id, emp_id, loc_id, tcc_id, ctc_descricao, ctc_ativo, ctc_dataultimofechamento, ctc_cepagencia) values (9612, 9602, 9602, 1, 'BANCO', true, {0}, '') on conflict do nothing;
insert into movimentocontacorrente (mcc_id, ctc_id, loc_id, mcc_datahora, mcc_valor, mcc_entradasaida, mcc_conciliado, mcc_estornado, mcc_naomovimentacaixa) values (961201, 9612, 9602, {1}, 500, 2, false, false, false) on conflict do nothing;",
                new DateTime(1753, 1, 1), DateTime.Today);
            // Builds the saldo for 9612 before the 10 entry exists, so that entry can only reach
            // the balance as a movement after the closing.
            new ContaCorrenteAppService().MontarSaldoContaCorrente(9612);
            EmpresaTeste.Sql("insert into movimentocontacorrente (mcc_id, ctc_id, loc_id, mcc_datahora, mcc_valor, mcc_entradasaida, mcc_conciliado, mcc_estornado, mcc_naomovimentacaixa) values (961202, 9612, 9602, {0}, 10, 2, false, false, false) on conflict do nothing;", DateTime.Now);

            // 510 = 500 + 10. Both of today's movements must count: the one entered before the
            // saldo was built and the one entered after it.
            Assert.Equal(510m, new ContaCorrenteAppService().RetornaSaldoPdv(9602, 9602, 9612).Single().saldo);
        }

        [Fact]
        public void ListagemDeContaComDoisFechamentosUsaOUltimo()
        {
            // {0} is yesterday and {1} is two days ago. That makes row 9642 (100) the newer
            // closing and 9632 (40) the older one.
            EmpresaTeste.Sql(@"
insert into contacorrente (ctc_id, emp_id, loc_id, tcc_id, ctc_descricao, ctc_ativo, ctc_dataultimofechamento, ctc_cepagencia) values (9632, 9602, 9602, 1, 'DOIS FECHAMENTOS', true, {0}, '') on conflict do nothing;
insert into saldoscontacorrente (scc_id, ctc_id, scc_datahora, scc_saldo) values (9632, 9632, {1}, 40), (9642, 9632, {0}, 100) on conflict do nothing;", DateTime.Today.AddDays(-1), DateTime.Today.AddDays(-2));

            // Expecting 100 rules out both the older closing and the sum of the two (140).
            Assert.Equal(100m, new ContaCorrenteAppService().ListarContaCorrente(9602, 9602).ToList().Single(c => c.ctc_id == 9632).saldo);
        }

        [Fact]
        public void SaldoAnteriorDeDuasContasSomaOFechamentoDaQueTemMesmoQueAOutraNaoTenha()
        {
            EmpresaTeste.Sql(@"insert into contacorrente (ctc_id, emp_id, loc_id, tcc_id, ctc_descricao, ctc_ativo, ctc_dataultimofechamento, ctc_cepagencia) values (9662, 9602, 9602, 1, 'SEM FECHAMENTO', true, {0}, '') on conflict do nothing;", DateTime.Today);

            // Account 9662 has no closing row, so the result must be 9602's closing of 100 alone.
            // The expected value also leaves out 9602's movements, which are dated now.
            Assert.Equal(100m, new ContaCorrenteAppService().BuscarSaldoAnteriorContaCorrente(9602, 9602, DateTime.Today, "9602,9662"));
        }

        [Fact]
        public void ContaBuscadaPeloNumeroLongoEhListada()
        {
            EmpresaTeste.Sql(@"
insert into contacorrente (ctc_id, emp_id, loc_id, tcc_id, ctc_descricao, ctc_numeroconta, ctc_ativo, ctc_dataultimofechamento, ctc_cepagencia) values (9652, 9602, 9602, 1, 'POUPANCA', '12345678901-2', true, {0}, '') on conflict do nothing;", DateTime.Today);

            // The number mixes digits and a hyphen. Single requires the search to return exactly
            // the account seeded with it.
            Assert.Equal(9652, new ContaCorrenteAppService().ListarAtivos(9602, 9602, "12345678901-2").Single().ctc_id);
        }

        [Fact]
        public void MovimentacaoSemDataFinalListaOsLancamentosAteHojeEFiltraPeloValor()
        {
            var app = new MovimentoContaCorrenteAppService();

            // Sem data final, vai até hoje; o movimento que não movimenta caixa fica de fora.
            var todos = app.ListarMovimentacao(9602, null, null, true, contas: "9602").SelectMany(g => g.Movimento).Select(m => m.mcc_id).OrderBy(i => i);
            Assert.Equal(new long[] { 960201, 960202 }, todos);

            // Só o valor inicial: o lançamento de valor igual.
            Assert.Equal(960201, app.ListarMovimentacao(9602, null, null, true, valorInicial: "50", contas: "9602").Single().Movimento.Single().mcc_id);
        }
    }
}
