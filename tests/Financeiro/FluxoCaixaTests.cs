/*
 * Checks the cash flow reports of FluxoCaixaAppService in the daily, weekly, fortnightly, monthly
 * and yearly views, grouped by item, category or management account. The reports show provisions
 * from open installments, realized inflows and outflows from current account movements, and the
 * balance of each account. Throughout, a reversed movement and its reversal record must stay out
 * of the realized totals, while each account balance still ends where the movements net out. The
 * constructor seeds company 9603. Three tests create their own companies (9623, 9633, 9643) so
 * their movements do not mix with it; 9633 and 9643 reuse management account 9603.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using MelbeTro.Application;
using MelbeTro.Tests.Application;
using Xunit;

namespace MelbeTro.Tests.Financeiro
{
    /// <summary>Fluxo de caixa diário sintético por local: provisões a receber e a pagar, realizado e saldo das contas.</summary>
    [Collection("BancoDados")]
    public class FluxoCaixaTests
    {
        public FluxoCaixaTests()
        {
            EmpresaTeste.Criar(9603);
            EmpresaTeste.Pessoa(9603, 960301, "JOAO FORNECEDOR");
            // Account 9603 closes yesterday at 100 and today gets 50 in, 20 out, and a 500 inflow
            // flagged as reversed with no reversal row. Account 9613 has a 700 inflow flagged as
            // reversed and a 700 outflow pointing back to it through mcc_movimentoestornado. Only
            // the 50 carries management account VENDAS. Receivables 960301 and 960302 each hold
            // one open installment due in five days, of 80 and 30.
            EmpresaTeste.Sql(@"
insert into tipocontacorrente (tcc_id, tcc_descricao, tcc_tipoconta) values (1, 'CAIXA', 1) on conflict do nothing;
insert into contacorrente (ctc_id, emp_id, loc_id, tcc_id, ctc_descricao, ctc_ativo, ctc_dataultimofechamento, ctc_cepagencia) values (9603, 9603, 9603, 1, 'CAIXA', true, {0}, '') on conflict do nothing;
insert into saldoscontacorrente (scc_id, ctc_id, scc_datahora, scc_saldo) values (9603, 9603, {0}, 100) on conflict do nothing;
insert into movimentocontacorrente (mcc_id, ctc_id, loc_id, mcc_datahora, mcc_valor, mcc_entradasaida, mcc_conciliado, mcc_estornado, mcc_naomovimentacaixa) values
  (960301, 9603, 9603, {1}, 50, 2, false, false, false), (960302, 9603, 9603, {1}, 20, 1, false, false, false),
  (960303, 9603, 9603, {1}, 500, 2, false, true, false) on conflict do nothing;
insert into contacorrente (ctc_id, emp_id, loc_id, tcc_id, ctc_descricao, ctc_ativo, ctc_dataultimofechamento, ctc_cepagencia) values (9613, 9603, 9603, 1, 'BANCO', true, {0}, '') on conflict do nothing;
insert into movimentocontacorrente (mcc_id, ctc_id, loc_id, mcc_datahora, mcc_valor, mcc_entradasaida, mcc_conciliado, mcc_estornado, mcc_naomovimentacaixa, mcc_movimentoestornado) values
  (960304, 9613, 9603, {1}, 700, 2, false, true, false, null), (960305, 9613, 9603, {1}, 700, 1, false, false, false, 960304) on conflict do nothing;
insert into categoriacontagerencial (ctc_id, emp_id, ctc_descricao, ctc_receitadespesa, ctc_ativa) values (9603, 9603, 'RECEITAS', 2, true) on conflict do nothing;
insert into contagerencial (ctg_id, emp_id, ctc_id, ctg_descricao, ctg_ativo) values (9603, 9603, 9603, 'VENDAS', true) on conflict do nothing;
update movimentocontacorrente set ctg_id = 9603 where mcc_id = 960301;
insert into contapagarreceber (cpr_id, loc_id, pes_id, cpr_numeroparcelas, cpr_pagarreceber, cpr_datainclusao, cpr_estornado) values
  (960301, 9603, 960301, 1, 1, {1}, false), (960302, 9603, 960301, 1, 0, {1}, false) on conflict do nothing;
insert into parcela (prc_id, cpr_id, prc_numeroparcela, prc_valor, prc_datavencimento, prc_status, prc_estornado) values
  (960301, 960301, 1, 80, {2}, 0, false), (960302, 960302, 1, 30, {2}, 0, false) on conflict do nothing;",
                    DateTime.Today.AddDays(-1), DateTime.Now, DateTime.Today.AddDays(5));
        }

        [Fact]
        public void DiarioSinteticoSomaProvisoesRealizadoESaldo()
        {
            // A 30-day daily report starting today, so the installments due in five days fall
            // inside it.
            var fluxo = new FluxoCaixaAppService().ListarDiarioLocal(9603, 9603, 1, DateTime.Today, DateTime.Today.AddDays(30), 2, 1).ToList();

            var local = fluxo.Single(f => f.CodigoLocal == 9603);
            // The assertions read cpr_pagarreceber 1 as receivable (80) and 0 as payable (30).
            Assert.Equal(80m, local.Valor_ProvisaoReceber);
            Assert.Equal(30m, local.Valor_ProvisaoPagar);
            // O movimento estornado e o seu registro de estorno não contam.
            Assert.Equal(50m, local.Valor_RealizadoEntrada);
            // The 500 reversed inflow adds nothing to the realized totals, even though it has no
            // reversal row.
            Assert.Equal(20m, local.Valor_RealizadoSaida);
            var saldo = fluxo[0].listaFluxoSaldos.Single(s => s.ContaCorrente == 9603);
            Assert.Equal(100m, saldo.SaldoInicial);
            // 100 at the closing, plus 50, minus 20; the reversed 500 does not move the balance
            // either.
            Assert.Equal(130m, saldo.Saldo);
            // The 700 inflow and its 700 reversal cancel out, leaving BANCO at zero.
            Assert.Equal(0m, fluxo[0].listaFluxoSaldos.Single(s => s.ContaCorrente == 9613).Saldo);
            // The summary's final balance adds up the local's accounts: 130 + 0.
            Assert.Equal(130m, new FluxoCaixaAppService().ListaDiarioLocalSintetico(9603, 9603, DateTime.Today, DateTime.Today.AddDays(30)).Single(f => f.CodigoLocal == 9603).Valor_SaldoFinal);
        }

        /// <summary>Ontem fechado em 345 (+300 e +45); hoje −20 e o estorno dos 300. O estorno conta onde o seu original já está no fechamento: a conta tem 25.</summary>
        [Fact]
        public void SaldoAposEstornoDeMovimentoDeDiaFechado()
        {
            EmpresaTeste.Criar(9623);
            // The closing is one second before midnight, so yesterday's noon movements fall inside
            // it, and the saved 345 already includes the 300 that is reversed later. Today's 300
            // outflow is that reversal; the 20 is an ordinary outflow.
            EmpresaTeste.Sql(@"
insert into contacorrente (ctc_id, emp_id, loc_id, tcc_id, ctc_descricao, ctc_ativo, ctc_dataultimofechamento, ctc_cepagencia) values (9623, 9623, 9623, 1, 'COFRE', true, {0}, '') on conflict do nothing;
insert into saldoscontacorrente (scc_id, ctc_id, scc_datahora, scc_saldo) values (9623, 9623, {0}, 345) on conflict do nothing;
insert into movimentocontacorrente (mcc_id, ctc_id, loc_id, mcc_datahora, mcc_valor, mcc_entradasaida, mcc_conciliado, mcc_estornado, mcc_naomovimentacaixa, mcc_movimentoestornado) values
  (962301, 9623, 9623, {1}, 300, 2, false, true, false, null), (962302, 9623, 9623, {1}, 45, 2, false, false, false, null),
  (962303, 9623, 9623, {2}, 20, 1, false, false, false, null), (962304, 9623, 9623, {2}, 300, 1, false, false, false, 962301) on conflict do nothing;",
                DateTime.Today.AddSeconds(-1), DateTime.Today.AddHours(-12), DateTime.Now);
            // 345 − 20 − 300 = 25. The reversal must count today because its original is already
            // in the saved balance; dropping both would give 325.
            var servico = new FluxoCaixaAppService();
            var hoje = DateTime.Today;
            // De hoje (diário e sintético, que conta os movimentos de hoje) e, no sintético, de ontem a hoje, com o original e o estorno no período.
            foreach (var fluxo in new[] { servico.ListarDiarioLocal(9623, 9623, 1, hoje, hoje, 2, 1), servico.ListaDiarioLocalSintetico(9623, 9623, hoje, hoje), servico.ListaDiarioLocalSintetico(9623, 9623, hoje.AddDays(-1), hoje) })
                Assert.Equal(25m, fluxo.First().listaFluxoSaldos.Single(s => s.ContaCorrente == 9623).Saldo);
        }

        /// <summary>+50 no COFRE no sábado 31/12, estornado na segunda 02/01 (outra semana, quinzena, mês e ano), e +30: cada período e organização soma 30 de entrada e nada de saída, como o diário, e fecha com o saldo.</summary>
        [Fact]
        public void EstornoDeOutroPeriodoFicaForaComoNoDiario()
        {
            EmpresaTeste.Criar(9633);
            // No saved balance and a closing date in 1753, so the balance comes from the movements
            // alone: 50 − 50 + 30 = 30. Management account 9603 comes from this class's
            // constructor, which runs before every test.
            EmpresaTeste.Sql(@"
insert into contacorrente (ctc_id, emp_id, loc_id, tcc_id, ctc_descricao, ctc_ativo, ctc_dataultimofechamento, ctc_cepagencia) values (9633, 9633, 9633, 1, 'COFRE', true, '1753-01-01', '') on conflict do nothing;
insert into movimentocontacorrente (mcc_id, ctc_id, loc_id, ctg_id, mcc_datahora, mcc_valor, mcc_entradasaida, mcc_conciliado, mcc_estornado, mcc_naomovimentacaixa, mcc_movimentoestornado) values
  (963301, 9633, 9633, 9603, '2022-12-31 10:00', 50, 2, false, true, false, null), (963302, 9633, 9633, 9603, '2023-01-02 09:00', 50, 1, false, false, false, 963301),
  (963303, 9633, 9633, 9603, '2023-01-03 09:00', 30, 2, false, false, false, null) on conflict do nothing;");
            // The yearly report needs the pt-BR culture, so it is switched here and restored in
            // finally, leaving the previous culture for later tests.
            var cultura = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
            try
            {
                var servico = new FluxoCaixaAppService();
                // The range spans all three movements, so the reversal and its original fall in
                // different weeks, fortnights, months and years but inside the same range.
                DateTime inicio = new DateTime(2022, 12, 18), fim = new DateTime(2023, 1, 10);
                // Each presentation and organisation pair runs through the weekly, fortnightly and
                // monthly reports (period codes 2, 3 and 4) and the yearly one; only the first
                // result of each is checked.
                foreach (var (apresentacao, organizacao) in new[] { (2, 1), (1, 1), (1, 2), (1, 3) })
                    foreach (var fluxo in new[] { 2, 3, 4 }.Select(p => servico.ListarDiarioLocal(9633, 9633, p, inicio, fim, apresentacao, organizacao))
                        .Append(servico.ListarAnualLocal(9633, 9633, 5, 2022, 2023, apresentacao, organizacao)).Select(f => f.First()))
                    {
                        // Fails if the reversed 50 or its reversal shows up in either realized
                        // column.
                        SomaRealizada30DeEntradaENadaDeSaida(fluxo);
                        // The balance still reflects all three movements: 50 − 50 + 30.
                        Assert.Equal(30m, fluxo.listaFluxoSaldos.Single(s => s.ContaCorrente == 9633).Saldo);
                    }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = cultura;
            }
        }

        /// <summary>+30 na sexta 08/12; +35 no sábado 09/12, após a data final, estornado no mesmo dia: a semana 08..09/12, a quinzena 01..15/12 e o mês resumido por categoria (01/12..07/01, com outro par em 05/01) somam 30 de entrada e nada de saída, como sem os pares.</summary>
        [Fact]
        public void EstornoAposADataFinalNaPrimeiraSemanaEQuinzenaFicaFora()
        {
            EmpresaTeste.Criar(9643);
            // 30 in on 08/12; 35 in on 09/12, reversed one hour later; and a second 35 pair on
            // 05/01/2024, outside every range used here.
            EmpresaTeste.Sql(@"
insert into contacorrente (ctc_id, emp_id, loc_id, tcc_id, ctc_descricao, ctc_ativo, ctc_dataultimofechamento, ctc_cepagencia) values (9643, 9643, 9643, 1, 'BANCO', true, '1753-01-01', '') on conflict do nothing;
insert into movimentocontacorrente (mcc_id, ctc_id, loc_id, ctg_id, mcc_datahora, mcc_valor, mcc_entradasaida, mcc_conciliado, mcc_estornado, mcc_naomovimentacaixa, mcc_movimentoestornado) values
  (964301, 9643, 9643, 9603, '2023-12-08 10:00', 30, 2, false, false, false, null), (964302, 9643, 9643, 9603, '2023-12-09 10:00', 35, 2, false, true, false, null),
  (964303, 9643, 9643, 9603, '2023-12-09 11:00', 35, 1, false, false, false, 964302), (964304, 9643, 9643, 9603, '2024-01-05 10:00', 35, 2, false, true, false, null),
  (964305, 9643, 9643, 9603, '2024-01-05 11:00', 35, 1, false, false, false, 964304) on conflict do nothing;");
            var servico = new FluxoCaixaAppService();
            // The weekly and fortnightly calls end on 08/12, so the 09/12 pair lies after the end
            // date. The monthly call ignores the loop pair and runs with presentation 2 and
            // organisation 3 on every pass.
            foreach (var (apresentacao, organizacao) in new[] { (2, 1), (1, 1), (1, 2), (1, 3) })
                foreach (var fluxo in new[] { servico.ListarDiarioLocal(9643, 9643, 2, new DateTime(2023, 12, 8), new DateTime(2023, 12, 8), apresentacao, organizacao),
                    servico.ListarDiarioLocal(9643, 9643, 3, new DateTime(2023, 12, 1), new DateTime(2023, 12, 8), apresentacao, organizacao),
                    servico.ListarDiarioLocal(9643, 9643, 4, new DateTime(2023, 12, 1), new DateTime(2023, 12, 8), 2, 3) }.Select(f => f.First()))
                    SomaRealizada30DeEntradaENadaDeSaida(fluxo);
        }

        /// <summary>Os itens do período (soltos e nas categorias) e as suas contas gerenciais somam 30 realizados de entrada e nada de saída.</summary>
        private static void SomaRealizada30DeEntradaENadaDeSaida(MelbeTro.Domain.DTO.FluxoCaixaDTO fluxo)
        {
            // Puts the items listed directly and the items nested in categories into one list.
            var itens = fluxo.listaFluxoItens.Concat(fluxo.listaFluxoCategoria.SelectMany(c => c.listaFluxoItens)).ToList();
            var valores = itens.SelectMany(i => i.listaFluxoContaGerencial).ToList();
            // Item totals and management account totals are added together, so a value reported at
            // both levels would count twice: 30 at each would give 60 and fail.
            Assert.Equal(30m, itens.Sum(i => i.Valor_RealizadoEntrada) + valores.Sum(v => v.Valor_RealizadoEntrada));
            Assert.Equal(0m, itens.Sum(i => i.Valor_RealizadoSaida) + valores.Sum(v => v.Valor_RealizadoSaida));
        }

        [Fact]
        public void DemaisPeriodosPorLocalCategoriaEContaGerencial()
        {
            // Na cultura do host da API (o anual lê "31/12/aaaa").
            var cultura = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
            try
            {
                var servico = new FluxoCaixaAppService();
                var hoje = DateTime.Today;
                // The weekly range covers 7 days and the fortnightly range 30 days from today; the
                // monthly report gets today only, and the yearly report the current year.
                foreach (var fluxo in new[] { servico.ListarDiarioLocal(9603, 9603, 2, hoje, hoje.AddDays(6), 2, 1), servico.ListarDiarioLocal(9603, 9603, 3, hoje, hoje.AddDays(29), 2, 1),
                    servico.ListarDiarioLocal(9603, 9603, 4, hoje, hoje, 2, 1), servico.ListarAnualLocal(9603, 9603, 5, hoje.Year, hoje.Year, 2, 1) }.Select(f => f.ToList()))
                {
                    // O estorno de 700 e o seu original ficam fora do realizado e do saldo da conta BANCO.
                    var itens = fluxo[0].listaFluxoItens.Where(i => i.CodigoLocal == 9603).ToList();
                    // Only the 50 and the 20 count; the reversed 500 on CAIXA is excluded.
                    Assert.Equal(50m, itens.Sum(i => i.Valor_RealizadoEntrada));
                    Assert.Equal(20m, itens.Sum(i => i.Valor_RealizadoSaida));
                    // The 700 pair nets to zero on BANCO at every period size.
                    Assert.Equal(0m, fluxo[0].listaFluxoSaldos.Single(s => s.ContaCorrente == 9613).Saldo);
                }
                // Por categoria (semanal, mensal e anual) e por conta gerencial (quinzenal): os 50 da conta gerencial VENDAS.
                foreach (var fluxo in new[] { servico.ListarDiarioLocal(9603, 9603, 2, hoje, hoje.AddDays(6), 1, 2), servico.ListarDiarioLocal(9603, 9603, 3, hoje, hoje.AddDays(29), 1, 3),
                    servico.ListarDiarioLocal(9603, 9603, 4, hoje, hoje, 1, 2), servico.ListarAnualLocal(9603, 9603, 5, hoje.Year, hoje.Year, 1, 2) }.Select(f => f.First()))
                    Assert.Equal(50m, fluxo.listaFluxoItens.Concat(fluxo.listaFluxoCategoria.SelectMany(c => c.listaFluxoItens)).SelectMany(i => i.listaFluxoContaGerencial).Sum(v => v.Valor_RealizadoEntrada));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = cultura;
            }
        }
    }
}
