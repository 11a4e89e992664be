/*
 * Builds a daily cash-flow summary for the locals of one company over a date range.
 * ListaDiarioLocalSintetico runs raw SQL through RepositoryBase in three stages. It first reads
 * the company's locals, then reads balances for each bank account of the requested local, and
 * finally reads the cash-flow figures. The account balances are collected in listaFluxoSaldos on
 * the first local row and summed per local into each cash-flow row. Each row is then merged into
 * its matching local row or appended. All queries share one positional parameter list, so its
 * order fixes the meaning of every placeholder.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Interfaces.Repositories;
using MelbeTro.Domain.Interfaces.Application;

namespace MelbeTro.Application
{
    public partial class FluxoCaixaAppService : IFluxoCaixaAppService
    {

        /// <summary>
        /// Returns one row per local of the company, plus any cash-flow row whose local and company
        /// match none of them. Rows that do match carry the period's provision, realized and
        /// balance totals.
        /// </summary>
        public IEnumerable<FluxoCaixaDTO> ListaDiarioLocalSintetico(long codigoLocal, int codigoEmpresa, DateTime fluxoCaixaDataInicial, DateTime fluxoCaixaDataFinal)
        {
            // The order is fixed by the SQL placeholders. {0} is the start date, {1} the end date,
            // {2} the company and {3} the local. Adding or reordering items would silently shift
            // every query.
            List<object> _parametros = new List<object>();
            _parametros.Add(fluxoCaixaDataInicial);
            _parametros.Add(fluxoCaixaDataFinal);
            _parametros.Add(codigoEmpresa);
            _parametros.Add(codigoLocal);

/////////// SEPARA O TOTAL DE ENTRADA E SAIDA REALIZADA
            var _repFlux = new RepositoryBase<FluxoCaixaDTO>(new MelbeTroContext());
            // Only {2} is used here, so every local of the company is listed, not just
            // codigoLocal. Later steps index [0], so at least one local must come back.
            var _novoFluxo = _repFlux.ComandoSql(@"select emp_id as CodigoEmpresa, loc_id as CodigoLocal, loc_descricao as NomeLocal from local where emp_id = {2}", _parametros).ToList();
            var _repFluxoSaldos = new RepositoryBase<FluxoCaixaSaldosDTO>(new MelbeTroContext());
            // One row per account of the company and local. Saldo is the last snapshot before {0},
            // plus movements of type 2 in the period, minus movements of type 1. Movements marked
            // estornado, or pointing to an original reversed inside the period, are left out.
            // SaldosConta is the last snapshot at or before {1}. The left join repeats each
            // account once per snapshot, and the group by folds those copies back into one row.
            string comandoFluxoSaldos = @"select ContaCorrente.loc_id as CodigoLocal, contaCorrente.ctc_id as ContaCorrente, contaCorrente.ctc_descricao as NomeContaCorrente,
                                (coalesce((select coalesce(SaldosContaCorrente.scc_saldo,0) 
                                from SaldosContaCorrente 
                                where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id and SaldosContaCorrente.scc_datahora < {0}
                                order by SaldosContaCorrente.scc_datahora desc limit 1),0) 
                                + 
                                ((select coalesce(sum(coalesce(MovimentoContaCorrente.mcc_valor,0)+coalesce(MovimentoContaCorrente.mcc_valorjuros,0)+coalesce(MovimentoContaCorrente.mcc_valormulta,0)-coalesce(MovimentoContaCorrente.mcc_valordesconto,0)),0) 
                                from MovimentoContaCorrente where MovimentoContaCorrente.mcc_entradasaida = 2 
                                and MovimentoContaCorrente.ctc_id = contaCorrente.ctc_id 
                                and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and cast(orig.mcc_dataHora as date) between {0} and {1})
                                and cast(MovimentoContaCorrente.mcc_dataHora as date) between {0} and {1}) 
                                -
                                (select coalesce(sum(coalesce(MovimentoContaCorrente.mcc_valor,0)+coalesce(MovimentoContaCorrente.mcc_valorjuros,0)+coalesce(MovimentoContaCorrente.mcc_valormulta,0)-coalesce(MovimentoContaCorrente.mcc_valordesconto,0)),0) 
                                from movimentoContaCorrente 
                                where mcc_entradasaida = 1 and ctc_id = contaCorrente.ctc_id and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and cast(orig.mcc_dataHora as date) between {0} and {1})
                                and cast(MovimentoContaCorrente.mcc_dataHora as date) between {0} and {1}))) as Saldo,

                                coalesce((select coalesce(scc.scc_saldo,0) from SaldosContaCorrente as scc
                                where contaCorrente.ctc_id = scc.ctc_id and scc.scc_datahora <={1} order by scc.scc_datahora desc limit 1),0) as SaldosConta
                                from contaCorrente 
                                left join SaldosContaCorrente on (ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id)
                                WHERE contaCorrente.emp_id = {2} and contaCorrente.loc_id = {3}
                                group by contaCorrente.loc_id, contaCorrente.ctc_id, contaCorrente.ctc_descricao";

            // Every account row goes into the list of the first local row, whatever that local's
            // code is. The per-local split happens later by CodigoLocal.
            foreach (var saldos in _repFluxoSaldos.ComandoSql(comandoFluxoSaldos, _parametros).ToList())
            {
                _novoFluxo[0].listaFluxoSaldos.Add(saldos); 
            }

            /////////// SEPARA O TOTAL DE ENTRADA E SAIDA REALIZADA ANTERIORES
            string comandoFluxoSaldosSaldoInicial = @"select ContaCorrente.loc_id as CodigoLocal, contaCorrente.ctc_id as ContaCorrente, contaCorrente.ctc_descricao as NomeContaCorrente,
                               (coalesce((select coalesce(SaldosContaCorrente.scc_saldo,0)
                               from SaldosContaCorrente
                               where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id and cast(SaldosContaCorrente.scc_datahora as date) < {0}
                                order by SaldosContaCorrente.scc_datahora desc limit 1),0)
                               +
                               ((select coalesce(sum(coalesce(MovimentoContaCorrente.mcc_valor,0)+coalesce(MovimentoContaCorrente.mcc_valorjuros,0)+coalesce(MovimentoContaCorrente.mcc_valormulta,0)-coalesce(MovimentoContaCorrente.mcc_valordesconto,0)),0)
                               from MovimentoContaCorrente 
                                where MovimentoContaCorrente.mcc_entradasaida = 2
                               and MovimentoContaCorrente.ctc_id = contaCorrente.ctc_id
                               and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and orig.mcc_dataHora >= (select SaldosContaCorrente.scc_datahora from SaldosContaCorrente where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id and cast(SaldosContaCorrente.scc_datahora as date) < {0} order by SaldosContaCorrente.scc_datahora desc limit 1))
                               and MovimentoContaCorrente.mcc_dataHora >= (select SaldosContaCorrente.scc_datahora
                               from SaldosContaCorrente
                               where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id and cast(SaldosContaCorrente.scc_datahora as date) < {0}
                               order by SaldosContaCorrente.scc_datahora desc limit 1))
                               -
                               (select coalesce(sum(coalesce(MovimentoContaCorrente.mcc_valor,0)+coalesce(MovimentoContaCorrente.mcc_valorjuros,0)+coalesce(MovimentoContaCorrente.mcc_valormulta,0)-coalesce(MovimentoContaCorrente.mcc_valordesconto,0)),0)
                               from movimentoContaCorrente
                               where mcc_entradasaida = 1 and ctc_id = contaCorrente.ctc_id and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and orig.mcc_dataHora >= (select SaldosContaCorrente.scc_datahora from SaldosContaCorrente where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id order by SaldosContaCorrente.scc_datahora desc limit 1))
                               and MovimentoContaCorrente.mcc_dataHora >= (select SaldosContaCorrente.scc_datahora
                               from SaldosContaCorrente where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id
                               order by SaldosContaCorrente.scc_datahora desc limit 1)))) as Saldo,

                               coalesce((select coalesce(scc.scc_saldo,0) from SaldosContaCorrente as scc
                               where contaCorrente.ctc_id = scc.ctc_id and scc.scc_datahora = (select SaldosContaCorrente.scc_datahora
                               from SaldosContaCorrente 
                               where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id and cast(SaldosContaCorrente.scc_datahora as date) < {0}
                               order by SaldosContaCorrente.scc_datahora desc limit 1)),0) as SaldosConta,


                               coalesce((select coalesce(scc.scc_saldo,0) from SaldosContaCorrente as scc
                               where contaCorrente.ctc_id = scc.ctc_id and scc.scc_datahora = (select SaldosContaCorrente.scc_datahora
                               from SaldosContaCorrente 
                               where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id and cast(SaldosContaCorrente.scc_datahora as date) < {0}
                               order by SaldosContaCorrente.scc_datahora desc limit 1)),0) as SaldoInicial

                               from contaCorrente
                               left join SaldosContaCorrente on (ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id)
                               WHERE contaCorrente.emp_id = {2}  and contaCorrente.loc_id = {3}
                               group by contaCorrente.loc_id, contaCorrente.ctc_id, contaCorrente.ctc_descricao";

            // Runs against the same saldo repository and the same parameter list as the period
            // query.
            foreach (var saldoIni in _repFluxoSaldos.ComandoSql(comandoFluxoSaldosSaldoInicial, _parametros).ToList())
            {
                // Accounts are matched by ContaCorrente alone. An account already present keeps
                // its period Saldo and gains only SaldoInicial.
                var fluxoSaldos = _novoFluxo[0].listaFluxoSaldos.Where(sl => sl.ContaCorrente == saldoIni.ContaCorrente).FirstOrDefault();
                if (fluxoSaldos == null)
                {
                    // Reached when an account came back from this query but not from the period
                    // query. It is then added with this query's Saldo, which holds the opening
                    // figure.
                    _novoFluxo[0].listaFluxoSaldos.Add(saldoIni);
                }
                else
                {
                    fluxoSaldos.SaldoInicial = saldoIni.SaldoInicial;
                }
            }

            // The cash-flow command text is built from the same parameter list, so its
            // placeholders share the same indexes.
            string comandoFluxoCaixa = FluxoCaixaSinteticoLocalDiario(_parametros);

            foreach (var item in _repFlux.ComandoSql(comandoFluxoCaixa, _parametros).ToList())
            {
                var codLoc = item.CodigoLocal;

                // Both totals are reset so that the loop below fully determines them. Any value
                // the query returned for these fields is discarded.
                item.Valor_SaldoFinal = 0;
                item.Valor_SaldoInicial = 0;
                // Sums the accounts belonging to this row's local. For example, two accounts of
                // local 5 with Saldo 100 and -30 and SaldoInicial 40 and 10 give Valor_SaldoFinal
                // 70 and Valor_SaldoInicial 50.
                foreach (var item2 in _novoFluxo[0].listaFluxoSaldos)
                {
                    if (codLoc == item2.CodigoLocal)
                    {
                        item.Valor_SaldoFinal = item.Valor_SaldoFinal + item2.Saldo;
                        item.Valor_SaldoInicial = item.Valor_SaldoInicial + item2.SaldoInicial;
                    }
                }

                // A local row is matched on both local and company, since the first query keys
                // rows on that same pair.
                var _fluxo = _novoFluxo.Where(fx => fx.CodigoLocal == item.CodigoLocal && fx.CodigoEmpresa == item.CodigoEmpresa).FirstOrDefault();

                if (_fluxo == null)
                {
                    // No local row matched, so the cash-flow row itself joins the result with its
                    // own totals.
                    _novoFluxo.Add(item);
                }
                else
                {
                    // Only the six value fields are copied. The local row keeps its name, codes
                    // and listaFluxoSaldos, so the account detail stays on the first local row.
                    _fluxo.Valor_ProvisaoPagar = item.Valor_ProvisaoPagar;
                    _fluxo.Valor_ProvisaoReceber = item.Valor_ProvisaoReceber;
                    _fluxo.Valor_RealizadoEntrada = item.Valor_RealizadoEntrada;
                    _fluxo.Valor_RealizadoSaida = item.Valor_RealizadoSaida;
                    _fluxo.Valor_SaldoFinal = item.Valor_SaldoFinal;
                    _fluxo.Valor_SaldoInicial = item.Valor_SaldoInicial;
                }

            }

            // The list still holds every local read at the start. A local with no cash-flow row
            // keeps zero or default values in the fields above.
            return _novoFluxo;
        }
    }
}
