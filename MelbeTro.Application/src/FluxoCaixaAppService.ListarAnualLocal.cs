/*
 * Builds a yearly cash-flow report for one local of one empresa over a range of whole years. It
 * reads the local's row first and uses element [0] of that result as the container for everything
 * else: flat items, categories with their management accounts, and current-account balances. The
 * organizacao and apresentacao codes decide whether the item query runs once for the whole range
 * or once per year, and whether rows are grouped by conta gerencial, by categoria, or both. Except
 * for the synthetic conta gerencial layout, a padding pass then gives each item a zero entry for
 * every year it lacks. Two balance queries finish the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.ValueObjects;
using System.Collections;
using MelbeTro.Domain.Interfaces.Application;

namespace MelbeTro.Application
{
    public partial class FluxoCaixaAppService : IFluxoCaixaAppService
    {
        #region Métodos (Para o relatório de Fluxo de Caixa).

        /// <summary>
        /// Takes years, not dates: the range runs from 1 January of fluxoCaixaAnoInicial to 31
        /// December of fluxoCaixaAnoFinal. fluxoCaixaApresentacao and fluxoCaixaOrganizacao are
        /// compared with the FluxoCaixaFormaApresentacao and FluxoCaixaOrganizacao enum values to
        /// pick a layout. A combination that matches no branch returns the local row with only
        /// balances filled in. fluxoCaixaPeriodo is only passed on as a placeholder value: {2} in
        /// param and {6} in paramNew.
        /// </summary>
        public IEnumerable<FluxoCaixaDTO> ListarAnualLocal(long codigoLocal, int codigoEmpresa, int fluxoCaixaPeriodo, int fluxoCaixaAnoInicial, int fluxoCaixaAnoFinal, int fluxoCaixaApresentacao, int fluxoCaixaOrganizacao)
        {
            // The date is built as a day/month/year string and parsed with the current culture, so
            // it assumes a day-first format. For fluxoCaixaAnoInicial = 2023 the text is
            // 01/01/2023, which gives 1 January 2023 at midnight.
            DateTime dtInicial = DateTime.Parse("01/01/" + fluxoCaixaAnoInicial.ToString());
            // 31/12/yyyy parses only where the day comes first. The result is midnight of 31
            // December, so queries that compare against it need date-only casts to include that
            // whole last day.
            DateTime dtFinal = DateTime.Parse("31/12/" + fluxoCaixaAnoFinal.ToString());

            // The position in this list is the placeholder index for the SQL strings that take
            // param: {0} local, {1} empresa, {2} periodo, {3} start date, {4} end date, {5}
            // apresentacao, {6} organizacao. Reordering these Add calls silently changes what
            // every such query filters on.
            var param = new List<object>();
            param.Add(codigoLocal);
            param.Add(codigoEmpresa);
            param.Add(fluxoCaixaPeriodo);
            param.Add(dtInicial);
            param.Add(dtFinal);
            param.Add(fluxoCaixaApresentacao);
            param.Add(fluxoCaixaOrganizacao);

            // Each repository below is built over its own new MelbeTroContext. This one maps the
            // local query's rows to FluxoCaixaDTO, and that list is what the method returns.
            var repFluxo = new MelbeTro.Data.Repositories.RepositoryBase<MelbeTro.Domain.DTO.FluxoCaixaDTO>(new MelbeTro.Data.Context.MelbeTroContext());

            // Filters by empresa ({1}) and local ({0}). Every later write goes into element [0] of
            // this result, so if the local is not found the list is empty and any [0] access below
            // throws ArgumentOutOfRangeException.
            string sqlLocal = @"select emp_id as CodigoEmpresa, loc_id as CodigoLocal, loc_descricao as NomeLocal from local where emp_id = {1} and loc_id = {0}";

            // Balance rows map to FluxoCaixaSaldosDTO. Both balance queries run through this
            // repository with the original param order, not paramNew.
            var repSaldosContaCorrente = new MelbeTro.Data.Repositories.RepositoryBase<FluxoCaixaSaldosDTO>(new MelbeTro.Data.Context.MelbeTroContext());

            // Yields one row per conta corrente of the local; the group by keeps the left join to
            // SaldosContaCorrente from repeating a conta. Saldo is the latest balance recorded
            // before the start date (0 if none), plus type 2 movements minus type 1 movements
            // dated in the range. Each movement counts valor + juros + multa − desconto, with
            // nulls as 0. Rows flagged estornado are skipped, as are rows whose original movement
            // is dated in the range. Example: balance 1000, a type 2 of 500 with 20 juros and a
            // type 1 of 300 with 10 desconto give 1000 + 520 − 290 = 1230.
            string sqlSaldosContaCorrente = @"select ContaCorrente.loc_id as CodigoLocal, contaCorrente.ctc_id as ContaCorrente, contaCorrente.ctc_descricao as NomeContaCorrente,
                                (coalesce((select coalesce(SaldosContaCorrente.scc_saldo,0) 
                                from SaldosContaCorrente 
                                where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id and SaldosContaCorrente.scc_datahora < {3}
                                order by SaldosContaCorrente.scc_datahora desc limit 1),0) 
                                + 
                                ((select coalesce(sum(coalesce(MovimentoContaCorrente.mcc_valor,0)+coalesce(MovimentoContaCorrente.mcc_valorjuros,0)+coalesce(MovimentoContaCorrente.mcc_valormulta,0)-coalesce(MovimentoContaCorrente.mcc_valordesconto,0)),0) 
                                from MovimentoContaCorrente where MovimentoContaCorrente.mcc_entradasaida = 2 
                                and MovimentoContaCorrente.ctc_id = contaCorrente.ctc_id 
                                and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and cast(orig.mcc_dataHora as date) between {3} and {4}) 
                                and cast(MovimentoContaCorrente.mcc_dataHora as date) between {3} and {4}) 
                                -
                                (select coalesce(sum(coalesce(MovimentoContaCorrente.mcc_valor,0)+coalesce(MovimentoContaCorrente.mcc_valorjuros,0)+coalesce(MovimentoContaCorrente.mcc_valormulta,0)-coalesce(MovimentoContaCorrente.mcc_valordesconto,0)),0) 
                                from movimentoContaCorrente 
                                where mcc_entradasaida = 1 and ctc_id = contaCorrente.ctc_id and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and cast(orig.mcc_dataHora as date) between {3} and {4})
                                and cast(MovimentoContaCorrente.mcc_dataHora as date) between {3} and {4}))) as Saldo,

                                coalesce((select coalesce(scc.scc_saldo,0) from SaldosContaCorrente as scc
                                where contaCorrente.ctc_id = scc.ctc_id and scc.scc_datahora <={4} order by scc.scc_datahora desc limit 1),0) as SaldosConta
                                from contaCorrente 
                                left join SaldosContaCorrente on (ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id)
                                WHERE contaCorrente.emp_id = {1} and contaCorrente.loc_id = {0}
                                group by contaCorrente.loc_id, contaCorrente.ctc_id, contaCorrente.ctc_descricao";


            // Same columns, plus SaldoInicial. The cutoff is the last SaldosContaCorrente row
            // whose date is before the start date. SaldosConta and SaldoInicial both take that
            // row's scc_saldo, or 0 if there is no such row. Saldo adds movements recorded from a
            // balance timestamp onward, with no upper date bound, type 2 minus type 1, using the
            // same valor + juros + multa − desconto sum. If no balance precedes the start, the
            // type 2 cutoff is NULL and that sum adds 0.
            string sqlSaldosMensal = @"select ContaCorrente.loc_id as CodigoLocal, contaCorrente.ctc_id as ContaCorrente, contaCorrente.ctc_descricao as NomeContaCorrente,
                               (coalesce((select coalesce(SaldosContaCorrente.scc_saldo,0)
                               from SaldosContaCorrente
                               where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id and cast(SaldosContaCorrente.scc_datahora as date) < {3}
                                order by SaldosContaCorrente.scc_datahora desc limit 1),0)
                               +
                               ((select coalesce(sum(coalesce(MovimentoContaCorrente.mcc_valor,0)+coalesce(MovimentoContaCorrente.mcc_valorjuros,0)+coalesce(MovimentoContaCorrente.mcc_valormulta,0)-coalesce(MovimentoContaCorrente.mcc_valordesconto,0)),0)
                               from MovimentoContaCorrente 
                                where MovimentoContaCorrente.mcc_entradasaida = 2
                               and MovimentoContaCorrente.ctc_id = contaCorrente.ctc_id
                               and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and orig.mcc_dataHora >= (select SaldosContaCorrente.scc_datahora from SaldosContaCorrente where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id and cast(SaldosContaCorrente.scc_datahora as date) < {3} order by SaldosContaCorrente.scc_datahora desc limit 1))
                               and MovimentoContaCorrente.mcc_dataHora >= (select SaldosContaCorrente.scc_datahora
                               from SaldosContaCorrente
                               where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id and cast(SaldosContaCorrente.scc_datahora as date) < {3}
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
                               where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id and cast(SaldosContaCorrente.scc_datahora as date) < {3}
                               order by SaldosContaCorrente.scc_datahora desc limit 1)),0) as SaldosConta,


                               coalesce((select coalesce(scc.scc_saldo,0) from SaldosContaCorrente as scc
                               where contaCorrente.ctc_id = scc.ctc_id and scc.scc_datahora = (select SaldosContaCorrente.scc_datahora
                               from SaldosContaCorrente 
                               where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id and cast(SaldosContaCorrente.scc_datahora as date) < {3}
                               order by SaldosContaCorrente.scc_datahora desc limit 1)),0) as SaldoInicial

                               from contaCorrente
                               left join SaldosContaCorrente on (ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id)
                               WHERE contaCorrente.emp_id = {1}  and contaCorrente.loc_id = {0}
                               group by contaCorrente.loc_id, contaCorrente.ctc_id, contaCorrente.ctc_descricao";


            // Item rows from every layout's query map to FluxoCaixaItensDTO. Below, they are
            // either stored directly as report items or copied into per-year value entries.
            var repItens = new MelbeTro.Data.Repositories.RepositoryBase<FluxoCaixaItensDTO>(new MelbeTro.Data.Context.MelbeTroContext());

            //Pegando o Sql para buscar os itens.

            string sql = "";

            //Pegando o retorno do Sql que foi realizado no RepositoryBase.

            var listaFluxoCaixaRetorno = repFluxo.ComandoSql(sqlLocal, param).ToList();

            // The item queries expect a different order from param: start date, end date, empresa,
            // then local. The SQL builders below are handed this same list.
            // Each list then takes param after it, so that its {7} and {8} are dtInicial and dtFinal,
            // the report's range, in which the queries look for a counter-entry's original.
            var paramNew = new List<object>();

            //Tratando o retorno para busca do fluxo de caixa anual.

            List<DateTime> listaMesesAno = new List<DateTime>();

            // Collects 1 January of each year in the range. Each step of 366 days from early
            // January lands early in the next year, and rebuilding the date from Year drops the
            // drift. For 2023–2024: 2023-01-01 adds 2023, 2024-01-02 adds 2024, and 2025-01-02 is
            // past 31/12/2024, so the loop stops. If the initial year is after the final one, the
            // list stays empty.
            for (DateTime periodoCorrente = dtInicial; periodoCorrente <= dtFinal; periodoCorrente = periodoCorrente.AddDays(366))
            {
                //Add a lista com o primeiro dia do ano.

                listaMesesAno.Add(new DateTime(periodoCorrente.Year, 1, 1));
                
            }

            // The synthetic conta gerencial layout is the only one queried once for the whole
            // range instead of once per year. Its value entries carry the full range in
            // DataBaseInicio/DataBaseFim, get no Mes, and receive no zero padding later.
            if (fluxoCaixaOrganizacao == (int)Domain.Enuns.FluxoCaixaOrganizacao.PorContaGerencial && fluxoCaixaApresentacao == (int)Domain.Enuns.FluxoCaixaFormaApresentacao.Sintetico) {

                paramNew = new List<object>();
                paramNew.Add(dtInicial);
                paramNew.Add(dtFinal);
                paramNew.Add(codigoEmpresa);
                paramNew.Add(codigoLocal);
                paramNew.AddRange(param);

                // The builder gets the same list that is then bound to its SQL, so the
                // placeholders it emits index into paramNew, not param.
                sql = FluxoCaixaGerencialMensal(paramNew);

                // Each row is one conta gerencial with its totals. Rows are grouped first by
                // CodigoCategoria into listaFluxoCategoria, then by CodigoContaGerencial inside
                // that category. Every row appends one value entry, so a conta returned twice gets
                // two entries.
                foreach (FluxoCaixaItensDTO cat in repItens.ComandoSql(sql, paramNew).ToList())
                {
                    // FirstOrDefault returns null for the first row of each category, and that
                    // null triggers creating the category.
                    var categoria = listaFluxoCaixaRetorno[0].listaFluxoCategoria.Where(x => x.CodigoCategoria == cat.CodigoCategoria).FirstOrDefault();

                    if (categoria == null)
                    {
                        //Cria uma nova categoria.

                        categoria = new FluxoCaixaCategoriaDTO();
                        categoria.CodigoCategoria = cat.CodigoCategoria;
                        categoria.DescricaoCategoria = cat.DescricaoCategoria;
                        categoria.ReceitaDespesaCategoria = cat.ReceitaDespesaCategoria;

                        // The category is added before its item lookup, so later rows with the
                        // same CodigoCategoria take the else branch.
                        listaFluxoCaixaRetorno[0].listaFluxoCategoria.Add(categoria);

                        FluxoCaixaItensDTO itemGerencial = categoria.listaFluxoItens.Where(x => x.CodigoContaGerencial == cat.CodigoContaGerencial).FirstOrDefault();

                        if (itemGerencial == null)
                        {
                            //Criar o item gerencial da categoria.

                            itemGerencial = new FluxoCaixaItensDTO();

                            itemGerencial.CodigoCategoria = cat.CodigoCategoria;
                            itemGerencial.DescricaoCategoria = cat.DescricaoCategoria;
                            itemGerencial.ReceitaDespesaCategoria = cat.ReceitaDespesaCategoria;
                            itemGerencial.CodigoContaGerencial = cat.CodigoContaGerencial;
                            itemGerencial.DescricaoContaGerencial = cat.DescricaoContaGerencial;

                            categoria.listaFluxoItens.Add(itemGerencial);

                            var valorMesTotal = new FluxoCaixaContaGerencialItemMesDTO();

                            // DataBaseInicio and DataBaseFim hold the whole report range as
                            // short-date strings in the current culture, because this layout has a
                            // single entry per conta.
                            valorMesTotal.DataBaseInicio = dtInicial.ToShortDateString();
                            valorMesTotal.DataBaseFim = dtFinal.ToShortDateString();
                            // Values are copied from the row unchanged; nothing is summed here, so
                            // any aggregation comes from the query.
                            valorMesTotal.Valor_ProvisaoPagar = cat.Valor_ProvisaoPagar;
                            valorMesTotal.Valor_ProvisaoReceber = cat.Valor_ProvisaoReceber;
                            valorMesTotal.Valor_RealizadoEntrada = cat.Valor_RealizadoEntrada;
                            valorMesTotal.Valor_RealizadoSaida = cat.Valor_RealizadoSaida;

                            itemGerencial.listaFluxoContaGerencial.Add(valorMesTotal);
                        }
                        else
                        {
                            var valorMesTotal = new FluxoCaixaContaGerencialItemMesDTO();

                            valorMesTotal.DataBaseInicio = dtInicial.ToShortDateString();
                            valorMesTotal.DataBaseFim = dtFinal.ToShortDateString();
                            valorMesTotal.Valor_ProvisaoPagar = cat.Valor_ProvisaoPagar;
                            valorMesTotal.Valor_ProvisaoReceber = cat.Valor_ProvisaoReceber;
                            valorMesTotal.Valor_RealizadoEntrada = cat.Valor_RealizadoEntrada;
                            valorMesTotal.Valor_RealizadoSaida = cat.Valor_RealizadoSaida;

                            itemGerencial.listaFluxoContaGerencial.Add(valorMesTotal);
                        }

                    }
                    else
                    {
                        // In an existing category, an unseen conta gerencial becomes a new item,
                        // and a repeated one just gets another value entry.
                        FluxoCaixaItensDTO itemGerencial = categoria.listaFluxoItens.Where(x => x.CodigoContaGerencial == cat.CodigoContaGerencial).FirstOrDefault();

                        if (itemGerencial == null)
                        {

                            //Criar o item gerencial da categoria.

                            itemGerencial = new FluxoCaixaItensDTO();

                            itemGerencial.CodigoCategoria = cat.CodigoCategoria;
                            itemGerencial.DescricaoCategoria = cat.DescricaoCategoria;
                            itemGerencial.ReceitaDespesaCategoria = cat.ReceitaDespesaCategoria;
                            itemGerencial.CodigoContaGerencial = cat.CodigoContaGerencial;
                            itemGerencial.DescricaoContaGerencial = cat.DescricaoContaGerencial;

                            categoria.listaFluxoItens.Add(itemGerencial);

                            var valorMesTotal = new FluxoCaixaContaGerencialItemMesDTO();

                            valorMesTotal.DataBaseInicio = dtInicial.ToShortDateString();
                            valorMesTotal.DataBaseFim = dtFinal.ToShortDateString();
                            valorMesTotal.Valor_ProvisaoPagar = cat.Valor_ProvisaoPagar;
                            valorMesTotal.Valor_ProvisaoReceber = cat.Valor_ProvisaoReceber;
                            valorMesTotal.Valor_RealizadoEntrada = cat.Valor_RealizadoEntrada;
                            valorMesTotal.Valor_RealizadoSaida = cat.Valor_RealizadoSaida;

                            itemGerencial.listaFluxoContaGerencial.Add(valorMesTotal);
                        }
                        else
                        {
                            //Cria o valor do mês.

                            var valorMesTotal = new FluxoCaixaContaGerencialItemMesDTO();

                            valorMesTotal.DataBaseInicio = dtInicial.ToShortDateString();
                            valorMesTotal.DataBaseFim = dtFinal.ToShortDateString();
                            valorMesTotal.Valor_ProvisaoPagar = cat.Valor_ProvisaoPagar;
                            valorMesTotal.Valor_ProvisaoReceber = cat.Valor_ProvisaoReceber;
                            valorMesTotal.Valor_RealizadoEntrada = cat.Valor_RealizadoEntrada;
                            valorMesTotal.Valor_RealizadoSaida = cat.Valor_RealizadoSaida;

                            itemGerencial.listaFluxoContaGerencial.Add(valorMesTotal);
                        }
                    }

                }

            }
            else {


                // Per-year path: each pass queries only one calendar year, from its 1 January to
                // its 31 December, and tags the results with that year.
                foreach (DateTime item in listaMesesAno)
                {
                    //Pega o último dia do ano.

                    DateTime ultimoMesAno = new DateTime(item.Year, 12, 31);

                    // The list is rebuilt on every pass so the new year's bounds replace the
                    // previous ones. Reusing the list would append another copy of param each
                    // time.
                    paramNew = new List<object>();
                    paramNew.Add(item);
                    paramNew.Add(ultimoMesAno);
                    paramNew.Add(codigoEmpresa);
                    paramNew.Add(codigoLocal);
                    paramNew.AddRange(param);


                    // PorLocal keeps its items flat in listaFluxoItens of element [0]. Synthetic
                    // rows are stored as they come, and analytic rows are merged by conta
                    // gerencial.
                    if (fluxoCaixaOrganizacao == (int)Domain.Enuns.FluxoCaixaOrganizacao.PorLocal)
                    {

                        if (fluxoCaixaApresentacao == (int)Domain.Enuns.FluxoCaixaFormaApresentacao.Sintetico)
                        {
                            //Monta o sql para o período.

                            sql = BuscaFluxoCaixaAnualLocalSintetico(paramNew);

                            //Pega do item.

                            foreach (FluxoCaixaItensDTO itemRetorno in repItens.ComandoSql(sql, paramNew).ToList())
                            {
                                // DataInicial and DataFinal are short-date strings. The padding
                                // for this layout later finds a year's item by comparing
                                // DataInicial with the year start's short date, so both must be
                                // produced with the same format.
                                itemRetorno.DataInicial = item.ToShortDateString();
                                itemRetorno.DataFinal = ultimoMesAno.ToShortDateString();

                                // The query's own row object becomes the report item. Rows from
                                // different years are never merged.
                                listaFluxoCaixaRetorno[0].listaFluxoItens.Add(itemRetorno);
                            }
                        }
                        else if (fluxoCaixaApresentacao == (int)Domain.Enuns.FluxoCaixaFormaApresentacao.Analitico)
                        {

                            sql = FluxoCaixaGerencialMensal(paramNew);

                            foreach (FluxoCaixaItensDTO cat in repItens.ComandoSql(sql, paramNew).ToList())
                            {
                                //Pega o total do ano.

                                var item_Categoria = listaFluxoCaixaRetorno[0].listaFluxoItens.Where(x => x.CodigoContaGerencial == cat.CodigoContaGerencial).FirstOrDefault();

                                if (item_Categoria != null)
                                {
                                    var valorMesTotal = new FluxoCaixaContaGerencialItemMesDTO();

                                    valorMesTotal.DataBaseFim = ultimoMesAno.ToShortDateString();
                                    valorMesTotal.DataBaseInicio = item.ToShortDateString();
                                    // In this report, Mes holds the year (for example 2024), not a
                                    // month number. The padding step matches on it.
                                    valorMesTotal.Mes = item.Year;
                                    valorMesTotal.Valor_ProvisaoPagar = cat.Valor_ProvisaoPagar;
                                    valorMesTotal.Valor_ProvisaoReceber = cat.Valor_ProvisaoReceber;
                                    valorMesTotal.Valor_RealizadoEntrada = cat.Valor_RealizadoEntrada;
                                    valorMesTotal.Valor_RealizadoSaida = cat.Valor_RealizadoSaida;

                                    item_Categoria.listaFluxoContaGerencial.Add(valorMesTotal);

                                }
                                else
                                {

                                    // A new item copies only the conta fields and
                                    // ReceitaDespesaCategoria; CodigoCategoria and
                                    // DescricaoCategoria are not set on this path.
                                    item_Categoria = new FluxoCaixaItensDTO();

                                    item_Categoria.CodigoContaGerencial = cat.CodigoContaGerencial;
                                    item_Categoria.DescricaoContaGerencial = cat.DescricaoContaGerencial;
                                    item_Categoria.ReceitaDespesaCategoria = cat.ReceitaDespesaCategoria;

                                    listaFluxoCaixaRetorno[0].listaFluxoItens.Add(item_Categoria);

                                    var valorMesTotal = new FluxoCaixaContaGerencialItemMesDTO();

                                    valorMesTotal.DataBaseFim = ultimoMesAno.ToShortDateString();
                                    valorMesTotal.DataBaseInicio = item.ToShortDateString();
                                    valorMesTotal.Mes = item.Year;
                                    valorMesTotal.Valor_ProvisaoPagar = cat.Valor_ProvisaoPagar;
                                    valorMesTotal.Valor_ProvisaoReceber = cat.Valor_ProvisaoReceber;
                                    valorMesTotal.Valor_RealizadoEntrada = cat.Valor_RealizadoEntrada;
                                    valorMesTotal.Valor_RealizadoSaida = cat.Valor_RealizadoSaida;

                                    item_Categoria.listaFluxoContaGerencial.Add(valorMesTotal);

                                }

                            }

                        }
                  
                    }
                    else if (fluxoCaixaOrganizacao == (int)Domain.Enuns.FluxoCaixaOrganizacao.PorCategoria)
                    {
                        //Monta o sql para o período.

                        sql = BuscaFluxoCaixaSemanalCategoriaSintetico(paramNew);

                        // PorCategoria runs this builder for every apresentacao value and groups
                        // the rows by CodigoCategoria into flat items of element [0].
                        foreach (FluxoCaixaItensDTO cat in repItens.ComandoSql(sql, paramNew).ToList())
                        {
                            //Pega o total do ano.

                            FluxoCaixaItensDTO itemGerencial = listaFluxoCaixaRetorno[0].listaFluxoItens.Where(x => x.CodigoCategoria == cat.CodigoCategoria).FirstOrDefault();

                            // An existing category item gets this year's entry. Entries here set
                            // only Mes and the four values, with no DataBaseInicio or DataBaseFim.
                            if (itemGerencial != null)
                            {
                                var valorMesTotal = new FluxoCaixaContaGerencialItemMesDTO();

                                valorMesTotal.Mes = item.Year;
                                valorMesTotal.Valor_ProvisaoPagar = cat.Valor_ProvisaoPagar;
                                valorMesTotal.Valor_ProvisaoReceber = cat.Valor_ProvisaoReceber;
                                valorMesTotal.Valor_RealizadoEntrada = cat.Valor_RealizadoEntrada;
                                valorMesTotal.Valor_RealizadoSaida = cat.Valor_RealizadoSaida;

                                itemGerencial.listaFluxoContaGerencial.Add(valorMesTotal);

                            }
                            else
                            {

                                // The first row for a category creates its item, with only the
                                // category fields set.
                                itemGerencial = new FluxoCaixaItensDTO();

                                itemGerencial.CodigoCategoria = cat.CodigoCategoria;
                                itemGerencial.DescricaoCategoria = cat.DescricaoCategoria;
                                itemGerencial.ReceitaDespesaCategoria = cat.ReceitaDespesaCategoria;

                                listaFluxoCaixaRetorno[0].listaFluxoItens.Add(itemGerencial);

                                var valorMesTotal = new FluxoCaixaContaGerencialItemMesDTO();

                                valorMesTotal.Mes = item.Year;
                                valorMesTotal.Valor_ProvisaoPagar = cat.Valor_ProvisaoPagar;
                                valorMesTotal.Valor_ProvisaoReceber = cat.Valor_ProvisaoReceber;
                                valorMesTotal.Valor_RealizadoEntrada = cat.Valor_RealizadoEntrada;
                                valorMesTotal.Valor_RealizadoSaida = cat.Valor_RealizadoSaida;

                                itemGerencial.listaFluxoContaGerencial.Add(valorMesTotal);

                            }
                        }

                    }
                    else if (fluxoCaixaOrganizacao == (int)Domain.Enuns.FluxoCaixaOrganizacao.PorContaGerencial && fluxoCaixaApresentacao == (int)Domain.Enuns.FluxoCaixaFormaApresentacao.Analitico)
                    {

                        // Analytic conta gerencial uses the same two-level grouping as the
                        // synthetic path, but runs once per year and marks each entry with Mes
                        // instead of a date range.
                        sql = FluxoCaixaGerencialMensal(paramNew);

                        foreach (FluxoCaixaItensDTO cat in repItens.ComandoSql(sql, paramNew).ToList())
                        {

                            var categoria = listaFluxoCaixaRetorno[0].listaFluxoCategoria.Where(x => x.CodigoCategoria == cat.CodigoCategoria).FirstOrDefault();

                            if (categoria == null)
                            {
                                //Cria uma nova categoria.

                                categoria = new FluxoCaixaCategoriaDTO();
                                categoria.CodigoCategoria = cat.CodigoCategoria;
                                categoria.DescricaoCategoria = cat.DescricaoCategoria;
                                categoria.ReceitaDespesaCategoria = cat.ReceitaDespesaCategoria;

                                listaFluxoCaixaRetorno[0].listaFluxoCategoria.Add(categoria);

                                FluxoCaixaItensDTO itemGerencial = categoria.listaFluxoItens.Where(x => x.CodigoContaGerencial == cat.CodigoContaGerencial).FirstOrDefault();

                                if (itemGerencial == null)
                                {
                                    //Criar o item gerencial da categoria.

                                    itemGerencial = new FluxoCaixaItensDTO();

                                    itemGerencial.CodigoCategoria = cat.CodigoCategoria;
                                    itemGerencial.DescricaoCategoria = cat.DescricaoCategoria;
                                    itemGerencial.ReceitaDespesaCategoria = cat.ReceitaDespesaCategoria;
                                    itemGerencial.CodigoContaGerencial = cat.CodigoContaGerencial;
                                    itemGerencial.DescricaoContaGerencial = cat.DescricaoContaGerencial;

                                    categoria.listaFluxoItens.Add(itemGerencial);

                                    var valorMesTotal = new FluxoCaixaContaGerencialItemMesDTO();

                                    valorMesTotal.Mes = item.Year;
                                    valorMesTotal.Valor_ProvisaoPagar = cat.Valor_ProvisaoPagar;
                                    valorMesTotal.Valor_ProvisaoReceber = cat.Valor_ProvisaoReceber;
                                    valorMesTotal.Valor_RealizadoEntrada = cat.Valor_RealizadoEntrada;
                                    valorMesTotal.Valor_RealizadoSaida = cat.Valor_RealizadoSaida;

                                    itemGerencial.listaFluxoContaGerencial.Add(valorMesTotal);
                                }
                                else
                                {
                                    var valorMesTotal = new FluxoCaixaContaGerencialItemMesDTO();

                                    valorMesTotal.Mes = item.Year;
                                    valorMesTotal.Valor_ProvisaoPagar = cat.Valor_ProvisaoPagar;
                                    valorMesTotal.Valor_ProvisaoReceber = cat.Valor_ProvisaoReceber;
                                    valorMesTotal.Valor_RealizadoEntrada = cat.Valor_RealizadoEntrada;
                                    valorMesTotal.Valor_RealizadoSaida = cat.Valor_RealizadoSaida;

                                    itemGerencial.listaFluxoContaGerencial.Add(valorMesTotal);
                                }

                            }
                            else
                            {
                                FluxoCaixaItensDTO itemGerencial = categoria.listaFluxoItens.Where(x => x.CodigoContaGerencial == cat.CodigoContaGerencial).FirstOrDefault();

                                if (itemGerencial == null)
                                {

                                    //Criar o item gerencial da categoria.

                                    itemGerencial = new FluxoCaixaItensDTO();

                                    itemGerencial.CodigoCategoria = cat.CodigoCategoria;
                                    itemGerencial.DescricaoCategoria = cat.DescricaoCategoria;
                                    itemGerencial.ReceitaDespesaCategoria = cat.ReceitaDespesaCategoria;
                                    itemGerencial.CodigoContaGerencial = cat.CodigoContaGerencial;
                                    itemGerencial.DescricaoContaGerencial = cat.DescricaoContaGerencial;

                                    categoria.listaFluxoItens.Add(itemGerencial);

                                    var valorMesTotal = new FluxoCaixaContaGerencialItemMesDTO();

                                    valorMesTotal.Mes = item.Year;
                                    valorMesTotal.Valor_ProvisaoPagar = cat.Valor_ProvisaoPagar;
                                    valorMesTotal.Valor_ProvisaoReceber = cat.Valor_ProvisaoReceber;
                                    valorMesTotal.Valor_RealizadoEntrada = cat.Valor_RealizadoEntrada;
                                    valorMesTotal.Valor_RealizadoSaida = cat.Valor_RealizadoSaida;

                                    itemGerencial.listaFluxoContaGerencial.Add(valorMesTotal);
                                }
                                else
                                {
                                    var valorMesTotal = new FluxoCaixaContaGerencialItemMesDTO();

                                    valorMesTotal.Mes = item.Year;
                                    valorMesTotal.Valor_ProvisaoPagar = cat.Valor_ProvisaoPagar;
                                    valorMesTotal.Valor_ProvisaoReceber = cat.Valor_ProvisaoReceber;
                                    valorMesTotal.Valor_RealizadoEntrada = cat.Valor_RealizadoEntrada;
                                    valorMesTotal.Valor_RealizadoSaida = cat.Valor_RealizadoSaida;

                                    itemGerencial.listaFluxoContaGerencial.Add(valorMesTotal);
                                }
                            }

                        }

                    }

                }

            }




            // Runs after all queries, so it sees every item created in any year. For each year of
            // listaMesesAno, an item without an entry for that year gets one with zero values, so
            // every row of the report covers every year.
            if (fluxoCaixaApresentacao == (int)Domain.Enuns.FluxoCaixaFormaApresentacao.Analitico && fluxoCaixaOrganizacao == (int)Domain.Enuns.FluxoCaixaOrganizacao.PorLocal)
            {

                foreach (DateTime item in listaMesesAno)
                {

                    var primeiraDataMes = item;

                    // Walks only element [0]'s items, which is where the analytic PorLocal path
                    // stored them.
                    foreach (FluxoCaixaItensDTO retorno in listaFluxoCaixaRetorno[0].listaFluxoItens)
                    {

                        //Pega o valor deste ano.

                        var itemMesAno = retorno.listaFluxoContaGerencial.Where(x => x.Mes == primeiraDataMes.Year).FirstOrDefault();

                        // A missing year gets a zero entry, and the list is re-sorted by Mes right
                        // after. A conta with data only in 2024, over a 2023–2024 range, ends as
                        // [2023 zeros, 2024 values].
                        if (itemMesAno == null)
                        {

                            //Inclui o item na lista.

                            itemMesAno = new FluxoCaixaContaGerencialItemMesDTO();

                            itemMesAno.Mes = primeiraDataMes.Year;

                            itemMesAno.Valor_ProvisaoPagar = 0;
                            itemMesAno.Valor_ProvisaoReceber = 0;
                            itemMesAno.Valor_RealizadoEntrada = 0;
                            itemMesAno.Valor_RealizadoSaida = 0;

                            retorno.listaFluxoContaGerencial.Add(itemMesAno);

                            // OrderBy builds a new list that is assigned back to the property. The
                            // foreach walks listaFluxoItens, not this list, so the replacement
                            // does not disturb the loop.
                            retorno.listaFluxoContaGerencial = retorno.listaFluxoContaGerencial.OrderBy(x => x.Mes).ToList();
                        }

                    }

                }
            }
            else if (fluxoCaixaApresentacao == (int)Domain.Enuns.FluxoCaixaFormaApresentacao.Sintetico && fluxoCaixaOrganizacao == (int)Domain.Enuns.FluxoCaixaOrganizacao.PorLocal)
            {

                // Synthetic PorLocal items carry no Mes, so the year is identified by the
                // DataInicial string instead.
                foreach (DateTime item in listaMesesAno)
                {

                    var primeiraDataMes = item;

                    // Unlike the other padding branches, this one walks every FluxoCaixaDTO
                    // returned for the local, not only element [0].
                    foreach (FluxoCaixaDTO retorno in listaFluxoCaixaRetorno)
                    {

                        //Pega o item deste período.

                        var itemMesAno = retorno.listaFluxoItens.Where(x => x.DataInicial == primeiraDataMes.ToShortDateString()).FirstOrDefault();

                        // No item starts on this year's 1 January, so a zero-valued item is added
                        // for that year.
                        if (itemMesAno == null)
                        {

                            //Pega last day of month 

                            DateTime ultimoDiaMes = primeiraDataMes.AddMonths(1);

                            ultimoDiaMes = ultimoDiaMes.AddDays(-1);

                            //Inclui o item na lista

                            itemMesAno = new FluxoCaixaItensDTO();

                            itemMesAno.DataInicial = primeiraDataMes.ToShortDateString();
                            itemMesAno.DataFinal = ultimoDiaMes.ToShortDateString();

                            itemMesAno.Valor_ProvisaoPagar = 0;
                            itemMesAno.Valor_ProvisaoReceber = 0;
                            itemMesAno.Valor_RealizadoEntrada = 0;
                            itemMesAno.Valor_RealizadoSaida = 0;

                            retorno.listaFluxoItens.Add(itemMesAno);

                            // The sort compares DataInicial as strings, not dates. Every value
                            // here is a 1 January date, so under a day-first format, such as
                            // 01/01/2023 and 01/01/2024, the shared prefix leaves the year to
                            // decide the order.
                            retorno.listaFluxoItens = retorno.listaFluxoItens.OrderBy(x => x.DataInicial).ToList();
                        }

                    }

                }
            }
            else if (fluxoCaixaOrganizacao == (int)Domain.Enuns.FluxoCaixaOrganizacao.PorCategoria)
            {
                // PorCategoria padding mirrors the analytic PorLocal padding, keyed by Mes on each
                // category item.
                foreach (DateTime item in listaMesesAno)
                {

                    var primeiraDataMes = item;

                    foreach (FluxoCaixaItensDTO retorno in listaFluxoCaixaRetorno[0].listaFluxoItens)
                    {

                        //Pega o valor deste ano.

                        var itemMesAno = retorno.listaFluxoContaGerencial.Where(x => x.Mes == primeiraDataMes.Year).FirstOrDefault();

                        if (itemMesAno == null)
                        {

                            //Inclui o item na lista.

                            itemMesAno = new FluxoCaixaContaGerencialItemMesDTO();

                            itemMesAno.Mes = primeiraDataMes.Year;

                            itemMesAno.Valor_ProvisaoPagar = 0;
                            itemMesAno.Valor_ProvisaoReceber = 0;
                            itemMesAno.Valor_RealizadoEntrada = 0;
                            itemMesAno.Valor_RealizadoSaida = 0;

                            retorno.listaFluxoContaGerencial.Add(itemMesAno);

                            retorno.listaFluxoContaGerencial = retorno.listaFluxoContaGerencial.OrderBy(x => x.Mes).ToList();
                        }

                    }

                }
            }
            else if (fluxoCaixaOrganizacao == (int)Domain.Enuns.FluxoCaixaOrganizacao.PorContaGerencial && fluxoCaixaApresentacao == (int)Domain.Enuns.FluxoCaixaFormaApresentacao.Analitico)
            {
                // Padding for the analytic conta gerencial layout walks each category, then the
                // conta items inside it. The CodigoCategoria filter matches the code each item was
                // created with, so every item of the category is visited.
                foreach (DateTime item in listaMesesAno)
                {

                    foreach (FluxoCaixaCategoriaDTO cat in listaFluxoCaixaRetorno[0].listaFluxoCategoria)
                    {

                        //Trata os itens 

                        foreach (FluxoCaixaItensDTO itemGerencial in cat.listaFluxoItens.Where(x => x.CodigoCategoria == cat.CodigoCategoria).ToList())
                        {

                            //Pega o valor deste ano.

                            var itemMesAno = itemGerencial.listaFluxoContaGerencial.Where(x => x.Mes == item.Year).FirstOrDefault();

                            // A year missing from a conta gets a zero entry, and the entries are
                            // then re-sorted so the years ascend.
                            if (itemMesAno == null)
                            {

                                //Inclui o item na lista.

                                itemMesAno = new FluxoCaixaContaGerencialItemMesDTO();

                                itemMesAno.Mes = item.Year;

                                itemMesAno.Valor_ProvisaoPagar = 0;
                                itemMesAno.Valor_ProvisaoReceber = 0;
                                itemMesAno.Valor_RealizadoEntrada = 0;
                                itemMesAno.Valor_RealizadoSaida = 0;

                                itemGerencial.listaFluxoContaGerencial.Add(itemMesAno);

                                itemGerencial.listaFluxoContaGerencial = itemGerencial.listaFluxoContaGerencial.OrderBy(x => x.Mes).ToList();
                            }
                        }
                    }

                }
            }

            // Balances are loaded after the items, for every layout. All rows of the first balance
            // query are added with no check, one per conta corrente.
            foreach (FluxoCaixaSaldosDTO item in repSaldosContaCorrente.ComandoSql(sqlSaldosContaCorrente, param).ToList())
            {
                listaFluxoCaixaRetorno[0].listaFluxoSaldos.Add(item);
            }


            //Pegando os saldos iniciais das contas-correntes.

            foreach (FluxoCaixaSaldosDTO saldoInicial in repSaldosContaCorrente.ComandoSql(sqlSaldosMensal, param).ToList())
            {
                // Matches a row of the second query to the first query's rows by ContaCorrente. If
                // there are duplicates, FirstOrDefault takes the first one.
                var saldos = listaFluxoCaixaRetorno[0].listaFluxoSaldos.Where(x=> x.ContaCorrente == saldoInicial.ContaCorrente).FirstOrDefault();

                // A conta missing from the first result is added whole, including its own Saldo
                // and SaldosConta.
                if (saldos == null)
                {
                    listaFluxoCaixaRetorno[0].listaFluxoSaldos.Add(saldoInicial);
                }
                else
                {
                    // For a conta already present, only SaldoInicial is copied; the Saldo and
                    // SaldosConta from the first query stay as they were.
                    saldos.SaldoInicial = saldoInicial.SaldoInicial;
                }
            }


            // Returns the list from the local query. All report data hangs on element [0], except
            // the synthetic PorLocal padding, which can also reach other elements.
            return listaFluxoCaixaRetorno;
        }

        #endregion
    }
}
