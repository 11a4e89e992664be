/*
 * Builds a cash-flow report for one company over a date range and returns it as location rows that
 * carry nested lists of items, per-period entries and checking-account balances. It first loads
 * the company's locations. It then picks SQL text from sibling builders by a period code (1 days,
 * 2 weeks, 3 two spans of up to fifteen days, 4 months), an organization code and a presentation
 * code, runs it through RepositoryBase.ComandoSql with a positional parameter list, and folds the
 * rows mostly into the first location row. Periods with no data are then padded with zero entries,
 * and balances are attached last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Entities;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.Context;
using System.Data.Entity;
using MelbeTro.Domain;
using MelbeTro.Data;
using System.Xml.Serialization;
using System.Net.Http;
using System.Web.Script.Serialization;
using Newtonsoft.Json;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Interfaces.Repositories;
using System.Web;
using System.Drawing.Imaging;
using System.ComponentModel.DataAnnotations;
using MelbeTro.Helpers;
using MelbeTro.Data.Migrations;
using System.Data.Entity.Migrations;
using System.Data.Common;
using Ionic.Zip;
using System.Globalization;

namespace MelbeTro.Application
{
    public partial class FluxoCaixaAppService : IFluxoCaixaAppService
    {

        /// <summary>
        /// Organization 2 groups rows by category, organization 3 nests them as category, then
        /// conta gerencial, then period entries, and organization 1 gives either a flat summary or
        /// items keyed by conta gerencial; presentation 1 or 2 picks between these layouts. Most
        /// branches write into resultado[0], so the location query must return at least one row;
        /// with none, the List indexer throws ArgumentOutOfRangeException. The result is the
        /// location list, except in the daily summary by location, whose own rows replace it.
        /// </summary>
        public IEnumerable<FluxoCaixaDTO> ListarDiarioLocal(long codigoLocal, int codigoEmpresa, int fluxoCaixaPeriodo, DateTime fluxoCaixaDataInicial, DateTime fluxoCaixaDataFinal, int fluxoCaixaApresentacao, int fluxoCaixaOrganizacao)
        {
            // Placeholders {0} to {8} in every query refer to positions in this list, so the order
            // of the Add calls below is a contract with the SQL builders: {0} start, {1} end, {2}
            // company, {3} location, {4} period, {5} presentation, {6} organization.
            List<object> paramentros = new List<object>();

            // Monthly reports widen the range to whole months: a start of 15/03 and an end of
            // 10/05 become 01/03 and 31/05. The balance queries at the end read these same two
            // values, so they also cover whole months. DaysInMonth gives 28 or 29 for February.
            if (fluxoCaixaPeriodo == 4)
            {
                paramentros.Add(new DateTime(fluxoCaixaDataInicial.Year, fluxoCaixaDataInicial.Month, 1));
                paramentros.Add(new DateTime(fluxoCaixaDataFinal.Year, fluxoCaixaDataFinal.Month, DateTime.DaysInMonth(fluxoCaixaDataFinal.Year, fluxoCaixaDataFinal.Month)));
            }
            else
            {
                // Other periods pass the dates as given, time of day included; the SQL casts
                // stored timestamps to date before comparing them with these values.
                paramentros.Add(fluxoCaixaDataInicial);
                paramentros.Add(fluxoCaixaDataFinal);
            }

            paramentros.Add(codigoEmpresa);
            paramentros.Add(codigoLocal);
            paramentros.Add(fluxoCaixaPeriodo);
            paramentros.Add(fluxoCaixaApresentacao);
            paramentros.Add(fluxoCaixaOrganizacao);
            // {7} and {8} repeat the report's range: the bucket queries below, whose {0} and {1} are
            // the bucket's, leave out a counter-entry whose original lies in it.
            paramentros.AddRange(paramentros.GetRange(0, 2));

            // Each repository below is built over its own new MelbeTroContext. The column aliases
            // in each query match the property names that this method later reads from the DTO,
            // such as CodigoLocal.
            RepositoryBase<FluxoCaixaDTO> localRepo = new RepositoryBase<FluxoCaixaDTO>(new MelbeTroContext());
            // Lists every location of the company in {2}; the conditions below narrow it to the
            // single location in {3}.
            string comandoLocais = "select emp_id as CodigoEmpresa, loc_id as CodigoLocal, loc_descricao as NomeLocal from local where emp_id = {2}";
            // Taken with the tests below, the location filter is added for periods 2, 3 and 4
            // whatever the other codes, and for period 1 in every tested mode except organization
            // 1 with presentation 2. Some modes meet more than one test and receive the same
            // clause twice, which selects the same rows as once.
            if (fluxoCaixaApresentacao == 1 || fluxoCaixaOrganizacao == 2)
            {
                comandoLocais += " and loc_id = {3}";
            }

            if (fluxoCaixaPeriodo == 4 || fluxoCaixaPeriodo == 1)
            {
                if (fluxoCaixaApresentacao == 2 && fluxoCaixaOrganizacao == 3)
                {
                    comandoLocais += " and loc_id = {3}";
                }
            }

            if (fluxoCaixaPeriodo == 4 && fluxoCaixaApresentacao == 1 && fluxoCaixaOrganizacao == 3)
            {
                comandoLocais += " and loc_id = {3}";
            }

            // Weekly, fortnightly and monthly reports filter by location whatever the organization
            // and presentation.
            if (fluxoCaixaPeriodo == 2 || fluxoCaixaPeriodo == 3 || fluxoCaixaPeriodo == 4)
            {
                comandoLocais += " and loc_id = {3}";
            }

            if (fluxoCaixaPeriodo == 4 && fluxoCaixaApresentacao == 2 && fluxoCaixaOrganizacao == 1)
            {
                comandoLocais += " and loc_id = {3}";
            }


            // Balance rows are read as FluxoCaixaSaldosDTO and attached at the end, after every
            // period branch has run.
            RepositoryBase<FluxoCaixaSaldosDTO> saldosFCRepo = new RepositoryBase<FluxoCaixaSaldosDTO>(new MelbeTroContext());
            // One row per checking account of company {2} and location {3}. Saldo is the latest
            // stored balance dated before {0}, plus the movements of type 2 minus those of type 1
            // dated in {0}..{1}. Each movement counts as valor + juros + multa - desconto, with
            // nulls read as 0. Reversed movements are left out. Example: 1000 stored before the
            // start, 300 of type 2 and 120 of type 1 in range give 1180. SaldosConta is the latest
            // stored balance dated on or before {1}. The left join and group by keep accounts with
            // no stored balance, shown as 0.
            string escopoSaldo = @"select ContaCorrente.loc_id as CodigoLocal, contaCorrente.ctc_id as ContaCorrente, contaCorrente.ctc_descricao as NomeContaCorrente,
                                (coalesce((select coalesce(SaldosContaCorrente.scc_saldo,0) 
                                from SaldosContaCorrente 
                                where ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id and cast(SaldosContaCorrente.scc_datahora as date) < {0}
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
                                where contaCorrente.ctc_id = scc.ctc_id and cast(scc.scc_datahora as date) <={1} order by scc.scc_datahora desc limit 1),0) as SaldosConta
                                from contaCorrente 
                                left join SaldosContaCorrente on (ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id)
                                WHERE contaCorrente.emp_id = {2} and contaCorrente.loc_id = {3}
                                group by contaCorrente.loc_id, contaCorrente.ctc_id, contaCorrente.ctc_descricao";
            // Same shape as escopoSaldo, but with no upper bound at {1}. Type 2 movements are
            // summed from the timestamp of the latest stored balance dated before {0}. Type 1
            // movements are summed from the timestamp of the account's newest stored balance. Both
            // bounds include that instant. With no stored balance the bound subquery is null, the
            // comparison fails and each sum falls back to 0. SaldoInicial is the stored balance at
            // the timestamp of the latest balance dated before {0}, or 0 when there is none.
            string escopoSaldoSintetico = @"select ContaCorrente.loc_id as CodigoLocal, contaCorrente.ctc_id as ContaCorrente, contaCorrente.ctc_descricao as NomeContaCorrente,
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
                               order by SaldosContaCorrente.scc_datahora desc limit 1)),0) as SaldoInicial

                               from contaCorrente
                               left join SaldosContaCorrente on (ContaCorrente.ctc_id = SaldosContaCorrente.ctc_id)
                               WHERE contaCorrente.emp_id = {2}  and contaCorrente.loc_id = {3}
                               group by contaCorrente.loc_id, contaCorrente.ctc_id, contaCorrente.ctc_descricao";

            // Every period query in this method is read through fluxoCaixaRepo as
            // FluxoCaixaItensDTO, except the daily summary by location, which localRepo reads as
            // location rows.
            RepositoryBase<FluxoCaixaItensDTO> fluxoCaixaRepo = new RepositoryBase<FluxoCaixaItensDTO>(new MelbeTroContext());
            RepositoryBase<FluxoCaixaCategoriaDTO> fluxoCategoriaRepo = new RepositoryBase<FluxoCaixaCategoriaDTO>(new MelbeTroContext());

            // Holds the SQL text chosen in the branch taken. In the daily mode with organization 3
            // it is run again after the organization 3 block.
            string sqlRetorno = "";

            // The location query has no order by, so which location ends up in resultado[0], the
            // row that later receives most of the report, depends on the order the database
            // returns.
            var resultado = localRepo.ComandoSql(comandoLocais, paramentros).ToList();

            // Daily report: each branch below runs one query over the whole range. The category
            // and organization 3 analytic layouts then add zero entries for every day of the range
            // that has no row.
            if (fluxoCaixaPeriodo == 1)
            {
                if (fluxoCaixaOrganizacao == 1)
                {
                    if (fluxoCaixaApresentacao == 2)
                    {
                        // The daily summary by location replaces the location rows entirely with
                        // the rows of its own query. So nothing from comandoLocais survives in this
                        // mode, and the location filter above does not apply to it.
                        resultado = new List<FluxoCaixaDTO>();

                        sqlRetorno = FluxoCaixaSinteticoLocalDiario(paramentros);

                        // These rows are read as FluxoCaixaDTO, the same type as the location
                        // rows, so each one becomes a top-level row of the result.
                        foreach (var itemSintetico in localRepo.ComandoSql(sqlRetorno, paramentros).ToList())
                        {
                            resultado.Add(itemSintetico);
                        }
                    }
                    else
                    {

                        // Location by location: each location row collects the rows of this query
                        // whose CodigoLocal equals its own.
                        sqlRetorno = BuscaFluxoCaixaDiarioLocalSintetico(paramentros);

                        for (int x = 0; x < resultado.Count; x++)
                        {
                            var codigoLOcal = resultado[x].CodigoLocal;
                            // The query runs again on every pass of the outer loop, so three
                            // locations mean three identical round trips, each filtered in memory
                            // against one location.
                            foreach (var itemFluxoSintetico in fluxoCaixaRepo.ComandoSql(sqlRetorno, paramentros).ToList())
                            {
                                // DataPgtoVencimento comes back as text. ParseExact accepts only
                                // the dd/MM/yyyy pattern and throws FormatException for anything
                                // else. In this method the parsed value is used only for the
                                // ordering below.
                                itemFluxoSintetico.DataOrdenar = DateTime.ParseExact(itemFluxoSintetico.DataPgtoVencimento, "dd/MM/yyyy", CultureInfo.CurrentUICulture.DateTimeFormat);

                                if (codigoLOcal == itemFluxoSintetico.CodigoLocal)
                                {
                                    resultado[x].listaFluxoItens.Add(itemFluxoSintetico);
                                }
                            }
                        }

                        // Only the first location's list is put in date order; the lists of the
                        // other locations keep the order in which the query returned their rows.
                        resultado[0].listaFluxoItens = resultado[0].listaFluxoItens.OrderBy(x => x.DataOrdenar).ToList();


                    }
                }
                else if (fluxoCaixaOrganizacao == 2)
                {
                    if (fluxoCaixaApresentacao == 2)
                    {
                        // Daily by category with presentation 2: the rows are appended to the
                        // first location as they come, with no grouping and no zero padding.
                        sqlRetorno = BuscaFluxoCaixaDiarioCategoriaSintetico(paramentros);

                        foreach (var itemFluxoSintetico in fluxoCaixaRepo.ComandoSql(sqlRetorno, paramentros).ToList())
                        {
                            resultado[0].listaFluxoItens.Add(itemFluxoSintetico);
                        }

                    }
                    else
                    {

                        // Daily by category with presentation 1: the rows are folded so that each
                        // category appears once in resultado[0].listaFluxoItens, with one dated
                        // entry per row.
                        sqlRetorno = BuscaFluxoCaixaDiarioCategoriaAnalitico(paramentros);

                        foreach (var itemCat in fluxoCaixaRepo.ComandoSql(sqlRetorno, paramentros).ToList())
                        {
                            // The first item with the same CodigoCategoria is taken, so a category
                            // appears once however many rows the query returns for it.
                            var itemF = resultado[0].listaFluxoItens.Where(c => c.CodigoCategoria == itemCat.CodigoCategoria
                            ).FirstOrDefault();

                            if (itemF != null)
                            {
                                var itemG = new FluxoCaixaContaGerencialItemMesDTO();

                                // A daily entry uses the row's date text as both its start and its
                                // end; the padding below looks entries up by that text.
                                itemG.DataBaseInicio = itemCat.DataPgtoVencimento;
                                itemG.DataBaseFim = itemCat.DataPgtoVencimento;
                                itemG.Valor_ProvisaoPagar = itemCat.Valor_ProvisaoPagar;
                                itemG.Valor_ProvisaoReceber = itemCat.Valor_ProvisaoReceber;
                                itemG.Valor_RealizadoEntrada = itemCat.Valor_RealizadoEntrada;
                                itemG.Valor_RealizadoSaida = itemCat.Valor_RealizadoSaida;

                                itemF.listaFluxoContaGerencial.Add(itemG);
                            }
                            else
                            {
                                // First row of a category: the item gets only the identity fields,
                                // and the row's amounts go into its first dated entry rather than
                                // onto the item itself.
                                var item = new FluxoCaixaItensDTO();
                                item.CodigoLocal = itemCat.CodigoLocal;
                                item.CodigoCategoria = itemCat.CodigoCategoria;
                                item.DescricaoCategoria = itemCat.DescricaoCategoria;
                                item.ReceitaDespesaCategoria = itemCat.ReceitaDespesaCategoria;

                                resultado[0].listaFluxoItens.Add(item);

                                var itemG = new FluxoCaixaContaGerencialItemMesDTO();

                                itemG.DataBaseInicio = itemCat.DataPgtoVencimento;
                                itemG.DataBaseFim = itemCat.DataPgtoVencimento;
                                itemG.Valor_ProvisaoPagar = itemCat.Valor_ProvisaoPagar;
                                itemG.Valor_ProvisaoReceber = itemCat.Valor_ProvisaoReceber;
                                itemG.Valor_RealizadoEntrada = itemCat.Valor_RealizadoEntrada;
                                itemG.Valor_RealizadoSaida = itemCat.Valor_RealizadoSaida;

                                item.listaFluxoContaGerencial.Add(itemG);
                            }
                        }

                        // Every calendar day of the requested range; it is used to add a zero
                        // entry for each day that has no row.
                        List<DateTime> datasTodoPeriodo = new List<DateTime>();

                        // Steps one whole day at a time from the start while not past the end:
                        // 01/03 to 03/03 gives 01/03, 02/03 and 03/03. A start later than the end
                        // gives no days at all.
                        for (var dataZerada = fluxoCaixaDataInicial; dataZerada <= fluxoCaixaDataFinal; dataZerada = dataZerada.AddDays(1))
                        {
                            datasTodoPeriodo.Add(dataZerada);
                        }


                        foreach (var data in datasTodoPeriodo)
                        {
                            foreach (var itemGerador in resultado[0].listaFluxoItens)
                            {
                                // An entry counts as present when its start and end text equal the
                                // day's ToShortDateString under the current culture. The date text
                                // from the SQL must therefore use that same format, or the day
                                // gets a zero entry next to the real one.
                                var existeIten = itemGerador.listaFluxoContaGerencial.Where(x => x.DataBaseInicio == data.ToShortDateString()
                              && x.DataBaseFim == data.ToShortDateString()).FirstOrDefault();

                                if (existeIten == null)
                                {
                                    // Missing day: a zero entry is added, so after this loop each
                                    // category item has an entry for every day of the range.
                                    existeIten = new FluxoCaixaContaGerencialItemMesDTO();

                                    existeIten.DataBaseInicio = data.ToShortDateString();
                                    existeIten.DataBaseFim = data.ToShortDateString();
                                    existeIten.Valor_ProvisaoPagar = 0;
                                    existeIten.Valor_ProvisaoReceber = 0;
                                    existeIten.Valor_RealizadoEntrada = 0;
                                    existeIten.Valor_RealizadoSaida = 0;

                                    itemGerador.listaFluxoContaGerencial.Add(existeIten);

                                    // The sort is on the date parsed from the text, so days come
                                    // in calendar order whatever the culture's day order. The list
                                    // is re-sorted after each insertion.
                                    itemGerador.listaFluxoContaGerencial = itemGerador.listaFluxoContaGerencial.OrderBy(x => Convert.ToDateTime(x.DataBaseInicio)).ToList();
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Organization 3: presentation 1 nests the rows as category, then conta
                    // gerencial, then dated entries in resultado[0].listaFluxoCategoria.
                    if (fluxoCaixaOrganizacao == 3)
                    {
                        if (fluxoCaixaApresentacao == 2)
                        {
                            // Presentation 2 only picks the monthly builder here; its rows are
                            // read and appended flat by the loop that follows this block.
                            sqlRetorno = FluxoCaixaGerencialMensal(paramentros);
                        }
                        else
                        {
                            // Presentation 1 picks the daily builder and folds its rows into the
                            // category tree here; the same query then runs again below to build
                            // the flat list.
                            sqlRetorno = FluxoCaixaGerencialDiario(paramentros);

                            foreach (var itemCat in fluxoCaixaRepo.ComandoSql(sqlRetorno, paramentros).ToList())
                            {
                                // Finds the category node for the row; a new node is made on the
                                // first row of each category.
                                var itemF = resultado[0].listaFluxoCategoria.Where(c => c.CodigoCategoria == itemCat.CodigoCategoria
                                ).FirstOrDefault();

                                if (itemF == null)
                                {
                                    itemF = new FluxoCaixaCategoriaDTO();

                                    itemF.CodigoCategoria = itemCat.CodigoCategoria;
                                    itemF.DescricaoCategoria = itemCat.DescricaoCategoria;
                                    itemF.ReceitaDespesaCategoria = itemCat.ReceitaDespesaCategoria;

                                    resultado[0].listaFluxoCategoria.Add(itemF);

                                    // Within a category, items are keyed by conta gerencial and
                                    // category together.
                                    var itemN = itemF.listaFluxoItens.Where(c => c.CodigoContaGerencial == itemCat.CodigoContaGerencial
                                   && c.CodigoCategoria == itemCat.CodigoCategoria).FirstOrDefault();

                                    if (itemN == null)
                                    {

                                        itemN = new FluxoCaixaItensDTO();

                                        itemN.CodigoCategoria = itemCat.CodigoCategoria;
                                        itemN.DescricaoCategoria = itemCat.DescricaoCategoria;
                                        itemN.ReceitaDespesaCategoria = itemCat.ReceitaDespesaCategoria;
                                        itemN.CodigoContaGerencial = itemCat.CodigoContaGerencial;
                                        itemN.DescricaoContaGerencial = itemCat.DescricaoContaGerencial;

                                        itemF.listaFluxoItens.Add(itemN);

                                        var itemG = new FluxoCaixaContaGerencialItemMesDTO();

                                        itemG.DataBaseInicio = itemCat.DataPgtoVencimento;
                                        // DataInicial is the same date text parsed by
                                        // Convert.ToDateTime under the current culture. The
                                        // padding below matches on this value as well as on the
                                        // text.
                                        itemG.DataInicial = Convert.ToDateTime(itemCat.DataPgtoVencimento);
                                        itemG.Valor_ProvisaoPagar = itemCat.Valor_ProvisaoPagar;
                                        itemG.Valor_ProvisaoReceber = itemCat.Valor_ProvisaoReceber;
                                        itemG.Valor_RealizadoEntrada = itemCat.Valor_RealizadoEntrada;
                                        itemG.Valor_RealizadoSaida = itemCat.Valor_RealizadoSaida;

                                        itemN.listaFluxoContaGerencial.Add(itemG);

                                    }
                                    else
                                    {
                                        var itemG = new FluxoCaixaContaGerencialItemMesDTO();

                                        itemG.DataBaseInicio = itemCat.DataPgtoVencimento;
                                        itemG.DataInicial = Convert.ToDateTime(itemCat.DataPgtoVencimento);
                                        itemG.Valor_ProvisaoPagar = itemCat.Valor_ProvisaoPagar;
                                        itemG.Valor_ProvisaoReceber = itemCat.Valor_ProvisaoReceber;
                                        itemG.Valor_RealizadoEntrada = itemCat.Valor_RealizadoEntrada;
                                        itemG.Valor_RealizadoSaida = itemCat.Valor_RealizadoSaida;

                                        itemN.listaFluxoContaGerencial.Add(itemG);
                                    }
                                }
                                else
                                {
                                    // Existing category: the row joins the matching conta
                                    // gerencial item, or starts a new item under the category.
                                    var itemN = itemF.listaFluxoItens.Where(c => c.CodigoContaGerencial == itemCat.CodigoContaGerencial
                                   && c.CodigoCategoria == itemCat.CodigoCategoria
                                   ).FirstOrDefault();

                                    if (itemN == null)
                                    {

                                        itemN = new FluxoCaixaItensDTO();

                                        itemN.CodigoCategoria = itemCat.CodigoCategoria;
                                        itemN.DescricaoCategoria = itemCat.DescricaoCategoria;
                                        itemN.ReceitaDespesaCategoria = itemCat.ReceitaDespesaCategoria;
                                        itemN.CodigoContaGerencial = itemCat.CodigoContaGerencial;
                                        itemN.DescricaoContaGerencial = itemCat.DescricaoContaGerencial;

                                        itemF.listaFluxoItens.Add(itemN);

                                        var itemG = new FluxoCaixaContaGerencialItemMesDTO();

                                        itemG.DataBaseInicio = itemCat.DataPgtoVencimento;
                                        itemG.DataInicial = Convert.ToDateTime(itemCat.DataPgtoVencimento);
                                        itemG.Valor_ProvisaoPagar = itemCat.Valor_ProvisaoPagar;
                                        itemG.Valor_ProvisaoReceber = itemCat.Valor_ProvisaoReceber;
                                        itemG.Valor_RealizadoEntrada = itemCat.Valor_RealizadoEntrada;
                                        itemG.Valor_RealizadoSaida = itemCat.Valor_RealizadoSaida;

                                        itemN.listaFluxoContaGerencial.Add(itemG);

                                    }
                                    else
                                    {
                                        var itemG = new FluxoCaixaContaGerencialItemMesDTO();

                                        itemG.DataBaseInicio = itemCat.DataPgtoVencimento;
                                        itemG.DataInicial = Convert.ToDateTime(itemCat.DataPgtoVencimento);
                                        itemG.Valor_ProvisaoPagar = itemCat.Valor_ProvisaoPagar;
                                        itemG.Valor_ProvisaoReceber = itemCat.Valor_ProvisaoReceber;
                                        itemG.Valor_RealizadoEntrada = itemCat.Valor_RealizadoEntrada;
                                        itemG.Valor_RealizadoSaida = itemCat.Valor_RealizadoSaida;

                                        itemN.listaFluxoContaGerencial.Add(itemG);
                                    }
                                }
                            }
                        }

                        // Days of the range again, used to pad the tree built above with zero
                        // entries.
                        List<DateTime> datasTodoPeriodo = new List<DateTime>();

                        for (var dataZerada = fluxoCaixaDataInicial; dataZerada <= fluxoCaixaDataFinal; dataZerada = dataZerada.AddDays(1))
                        {
                            datasTodoPeriodo.Add(dataZerada);
                        }


                        foreach (var dataZerada in datasTodoPeriodo)
                        {
                            // Padding runs only for presentation 1, so the monthly query chosen
                            // for presentation 2 leaves the tree untouched.
                            if (fluxoCaixaPeriodo == 1 && fluxoCaixaApresentacao == 1)
                            {
                                foreach (var itemF in resultado[0].listaFluxoCategoria)
                                {
                                    foreach (var itemN in itemF.listaFluxoItens)
                                    {
                                        // A day counts as present only when both the entry's text
                                        // and its parsed DataInicial equal that day.
                                        var existeIten = itemN.listaFluxoContaGerencial.Where(x => x.DataBaseInicio == dataZerada.ToShortDateString()
                                      && x.DataInicial == dataZerada).FirstOrDefault();

                                        if (existeIten == null)
                                        {
                                            existeIten = new FluxoCaixaContaGerencialItemMesDTO();

                                            existeIten.DataBaseInicio = dataZerada.ToShortDateString();
                                            existeIten.DataInicial = dataZerada;
                                            existeIten.Valor_ProvisaoPagar = 0;
                                            existeIten.Valor_ProvisaoReceber = 0;
                                            existeIten.Valor_RealizadoEntrada = 0;
                                            existeIten.Valor_RealizadoSaida = 0;

                                            itemN.listaFluxoContaGerencial.Add(existeIten);

                                            // Re-sorting by DataInicial after each addition keeps
                                            // every item's entries in calendar order.
                                            itemN.listaFluxoContaGerencial = itemN.listaFluxoContaGerencial.OrderBy(x => x.DataInicial).ToList();
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Runs the query chosen for organization 3 and appends its rows flat to the
                    // first location. With presentation 1, the result therefore holds both the
                    // tree above and this flat list, built from two runs of the same SQL.
                    foreach (var itemGeral in fluxoCaixaRepo.ComandoSql(sqlRetorno, paramentros).ToList())
                    {
                        resultado[0].listaFluxoItens.Add(itemGeral);
                    }
                }
            }


            // Each weekly, fortnightly or monthly bucket queries with its own list: {0}..{3} of the
            // bucket, then paramentros from {4} on, so that {7} and {8} stay the report's range
            // (a bucket ending past it, the month of the final date, widens {8} to its end).
            List<object> parametrosS = new List<object>();

            // Weekly and fortnightly reports: bucket start dates are collected first, then two
            // passes run over them. The first pass queries each bucket; the second adds zero
            // entries for buckets with no rows. Both passes must derive the same end date for each
            // start, since the zero entries carry these ends.
            if (fluxoCaixaPeriodo == 2 || fluxoCaixaPeriodo == 3)
            {

                DateTime dataInicial = fluxoCaixaDataInicial;
                DateTime dataFinal = fluxoCaixaDataFinal;
                // Cursor for the weekly start dates, advanced by the loop below.
                DateTime primeiraDataSemanaStatic = dataInicial;
                List<DateTime> datas = new List<DateTime>();
                // Left as default(DateTime), whose year is 1, so the first pass can tell the first
                // bucket from the later ones.
                DateTime ultimoDiaSemana = new DateTime();
                DateTime primeiraDataSemana = new DateTime();


                if (fluxoCaixaPeriodo == 2)
                {
                    // After the start date, each next bucket begins on the following Sunday
                    // (DayOfWeek 0). From a Wednesday (3) the step is 7 - 3 = 4 days, and from a
                    // Sunday it is 7. Starts that fall past the final date are not added.
                    for (; primeiraDataSemanaStatic <= dataFinal; primeiraDataSemanaStatic = primeiraDataSemanaStatic.AddDays(7 - (int)primeiraDataSemanaStatic.DayOfWeek))
                    {
                        datas.Add(primeiraDataSemanaStatic);
                    }
                }
                else
                {
                    // A fortnightly report has at most two buckets, starting on the start date
                    // and 15 days after it. The second is added only when it starts within the range.
                    datas.Add(dataInicial);
                    if (dataInicial.AddDays(15) <= dataFinal)
                    {
                        datas.Add(dataInicial.AddDays(15));
                    }
                }

                // First pass: one query per bucket, with its rows folded into resultado[0].
                foreach (var item in datas)
                {

                    primeiraDataSemana = item;
                    if (fluxoCaixaPeriodo == 2)
                    {
                        // Year 1 is the year of default(DateTime), so this test holds only for the
                        // first bucket of the pass.
                        if (ultimoDiaSemana.Year == 1)
                        {
                            // The first week ends on the Saturday of the start date's week. A
                            // Wednesday start gives +3 days. This end is capped at the final
                            // date.
                            ultimoDiaSemana = item.AddDays(6 - (int)primeiraDataSemana.DayOfWeek);

                            if (ultimoDiaSemana > dataFinal)
                            {
                                ultimoDiaSemana = dataFinal;
                            }
                        }
                        else
                        {
                            // Later buckets start on a Sunday, so start + 6 is the Saturday; the
                            // last bucket is cut at the final date.
                            ultimoDiaSemana = item.AddDays(6);

                            if (ultimoDiaSemana > dataFinal)
                            {
                                ultimoDiaSemana = dataFinal;
                            }
                        }
                    }
                    else
                    {
                        // A fortnight ends 14 days after its start. The first bucket ends at start
                        // + 14 unless the final date comes sooner. The second starts at start +
                        // 15, so its own start + 14 exceeds the first bound and it runs to the
                        // final date. A range from day 1 to day 40 gives days 1 to 15 and days 16
                        // to 40.
                        ultimoDiaSemana = item.AddDays(14);

                        if (ultimoDiaSemana > dataInicial.AddDays(14) || ultimoDiaSemana > dataFinal)
                        {
                            ultimoDiaSemana = dataFinal;
                        }
                    }


                    // A fresh list per bucket, so each query sees only its own bucket in {0} and
                    // {1}.
                    parametrosS = new List<object>();

                    parametrosS.Add(primeiraDataSemana);
                    parametrosS.Add(ultimoDiaSemana);
                    parametrosS.Add(codigoEmpresa);
                    parametrosS.Add(codigoLocal);
                    // Skip(4) drops the report's own {0}..{3} and keeps period, presentation,
                    // organization and the report range as {4} to {8}.
                    parametrosS.AddRange(paramentros.Skip(4));

                    if (fluxoCaixaOrganizacao == 1)
                    {
                        if (fluxoCaixaApresentacao == 2)
                        {
                            // Summary for each bucket: the rows are stamped with the bucket's
                            // start and end as short date text, which the padding pass later
                            // matches on.
                            sqlRetorno = FluxoCaixaSemanalQuinzenalLocalSintetico(parametrosS);

                            foreach (var itemSemanalSintetico in fluxoCaixaRepo.ComandoSql(sqlRetorno, parametrosS).ToList())
                            {
                                itemSemanalSintetico.DataInicial = primeiraDataSemana.ToShortDateString();
                                itemSemanalSintetico.DataFinal = ultimoDiaSemana.ToShortDateString();
                                resultado[0].listaFluxoItens.Add(itemSemanalSintetico);
                            }
                        }
                        else if (fluxoCaixaApresentacao == 1)
                        {
                            // Presentation 1 reuses the monthly builder with the bucket's dates
                            // and folds the rows by conta gerencial, one entry per bucket.
                            sqlRetorno = FluxoCaixaGerencialMensal(parametrosS);


                            foreach (var itemCat in fluxoCaixaRepo.ComandoSql(sqlRetorno, parametrosS).ToList())
                            {
                                // Keyed by CodigoContaGerencial only; the row's category is not
                                // part of the key here.
                                var itemF = resultado[0].listaFluxoItens.Where(c => c.CodigoContaGerencial == itemCat.CodigoContaGerencial).FirstOrDefault();

                                if (itemF != null)
                                {
                                    var itemG = new FluxoCaixaContaGerencialItemMesDTO();
                                    // The entry carries the bucket's start and end as text; the
                                    // padding pass finds it by the start text.
                                    itemG.DataBaseInicio = primeiraDataSemana.ToShortDateString();
                                    itemG.DataBaseFim = ultimoDiaSemana.ToShortDateString();
                                    itemG.Valor_ProvisaoPagar = itemCat.Valor_ProvisaoPagar;
                                    itemG.Valor_ProvisaoReceber = itemCat.Valor_ProvisaoReceber;
                                    itemG.Valor_RealizadoEntrada = itemCat.Valor_RealizadoEntrada;
                                    itemG.Valor_RealizadoSaida = itemCat.Valor_RealizadoSaida;

                                    itemF.listaFluxoContaGerencial.Add(itemG);
                                }
                                else
                                {
                                    itemF = new FluxoCaixaItensDTO();
                                    itemF.CodigoContaGerencial = itemCat.CodigoContaGerencial;
                                    itemF.DescricaoContaGerencial = itemCat.DescricaoContaGerencial;
                                    itemF.ReceitaDespesaCategoria = itemCat.ReceitaDespesaCategoria;

                                    resultado[0].listaFluxoItens.Add(itemF);


                                    var itemG = new FluxoCaixaContaGerencialItemMesDTO();
                                    itemG.DataBaseInicio = primeiraDataSemana.ToShortDateString();
                                    itemG.DataBaseFim = ultimoDiaSemana.ToShortDateString();
                                    itemG.Valor_ProvisaoPagar = itemCat.Valor_ProvisaoPagar;
                                    itemG.Valor_ProvisaoReceber = itemCat.Valor_ProvisaoReceber;
                                    itemG.Valor_RealizadoEntrada = itemCat.Valor_RealizadoEntrada;
                                    itemG.Valor_RealizadoSaida = itemCat.Valor_RealizadoSaida;

                                    itemF.listaFluxoContaGerencial.Add(itemG);
                                }
                            }
                        }
                    }
                    else if (fluxoCaixaOrganizacao == 2)
                    {
                        if (fluxoCaixaApresentacao == 1)
                        {
                            // Category grouping for one bucket; the same builder also serves the
                            // monthly report further down.
                            sqlRetorno = BuscaFluxoCaixaSemanalCategoriaSintetico(parametrosS);

                            foreach (var itemCat in fluxoCaixaRepo.ComandoSql(sqlRetorno, parametrosS).ToList())
                            {
                                // The first item with the same CodigoCategoria receives the bucket
                                // entry; otherwise a new category item is created for it.
                                var itemF = resultado[0].listaFluxoItens.Where(c => c.CodigoCategoria == itemCat.CodigoCategoria).FirstOrDefault();

                                if (itemF != null)
                                {
                                    var itemG = new FluxoCaixaContaGerencialItemMesDTO();
                                    itemG.DataBaseInicio = primeiraDataSemana.ToShortDateString();
                                    itemG.DataBaseFim = ultimoDiaSemana.ToShortDateString();
                                    itemG.Valor_ProvisaoPagar = itemCat.Valor_ProvisaoPagar;
                                    itemG.Valor_ProvisaoReceber = itemCat.Valor_ProvisaoReceber;
                                    itemG.Valor_RealizadoEntrada = itemCat.Valor_RealizadoEntrada;
                                    itemG.Valor_RealizadoSaida = itemCat.Valor_RealizadoSaida;

                                    itemF.listaFluxoContaGerencial.Add(itemG);
                                }
                                else
                                {
                                    itemF = new FluxoCaixaItensDTO();
                                    itemF.CodigoCategoria = itemCat.CodigoCategoria;
                                    itemF.DescricaoCategoria = itemCat.DescricaoCategoria;
                                    itemF.ReceitaDespesaCategoria = itemCat.ReceitaDespesaCategoria;

                                    resultado[0].listaFluxoItens.Add(itemF);


                                    var itemG = new FluxoCaixaContaGerencialItemMesDTO();
                                    itemG.DataBaseInicio = primeiraDataSemana.ToShortDateString();
                                    itemG.DataBaseFim = ultimoDiaSemana.ToShortDateString();
                                    itemG.Valor_ProvisaoPagar = itemCat.Valor_ProvisaoPagar;
                                    itemG.Valor_ProvisaoReceber = itemCat.Valor_ProvisaoReceber;
                                    itemG.Valor_RealizadoEntrada = itemCat.Valor_RealizadoEntrada;
                                    itemG.Valor_RealizadoSaida = itemCat.Valor_RealizadoSaida;

                                    itemF.listaFluxoContaGerencial.Add(itemG);
                                }
                            }
                        }
                    }
                    else
                    {


                        if (fluxoCaixaApresentacao == 1)
                        {
                            // Any organization other than 1 or 2 with presentation 1 nests the
                            // rows as category, conta gerencial, bucket entry in
                            // resultado[0].listaFluxoCategoria. It works like the daily tree but
                            // uses bucket text in place of a single day.
                            sqlRetorno = BuscaFluxoCaixaMensalLocalAnalitico(parametrosS);

                            foreach (var itemCat in fluxoCaixaRepo.ComandoSql(sqlRetorno, parametrosS).ToList())
                            {
                                // Finds the category node, keyed by CodigoCategoria alone; the
                                // conta gerencial lookups below then search only inside that node.
                                var itemF = resultado[0].listaFluxoCategoria.Where(x => x.CodigoCategoria == itemCat.CodigoCategoria).FirstOrDefault();

                                if (itemF == null)
                                {
                                    itemF = new FluxoCaixaCategoriaDTO();

                                    itemF.CodigoCategoria = itemCat.CodigoCategoria;
                                    itemF.DescricaoCategoria = itemCat.DescricaoCategoria;
                                    itemF.ReceitaDespesaCategoria = itemCat.ReceitaDespesaCategoria;

                                    resultado[0].listaFluxoCategoria.Add(itemF);

                                    var itemN = itemF.listaFluxoItens.Where(x => x.CodigoContaGerencial == itemCat.CodigoContaGerencial && x.CodigoCategoria == itemCat.CodigoCategoria).FirstOrDefault();

                                    if (itemN == null)
                                    {
                                        itemN = new FluxoCaixaItensDTO();

                                        itemN.CodigoCategoria = itemCat.CodigoCategoria;
                                        itemN.DescricaoCategoria = itemCat.DescricaoCategoria;
                                        itemN.ReceitaDespesaCategoria = itemCat.ReceitaDespesaCategoria;
                                        itemN.CodigoContaGerencial = itemCat.CodigoContaGerencial;
                                        itemN.DescricaoContaGerencial = itemCat.DescricaoContaGerencial;

                                        itemF.listaFluxoItens.Add(itemN);

                                        var itemG = new FluxoCaixaContaGerencialItemMesDTO();
                                        itemG.DataBaseInicio = primeiraDataSemana.ToShortDateString();
                                        itemG.DataBaseFim = ultimoDiaSemana.ToShortDateString();
                                        itemG.Valor_ProvisaoPagar = itemCat.Valor_ProvisaoPagar;
                                        itemG.Valor_ProvisaoReceber = itemCat.Valor_ProvisaoReceber;
                                        itemG.Valor_RealizadoEntrada = itemCat.Valor_RealizadoEntrada;
                                        itemG.Valor_RealizadoSaida = itemCat.Valor_RealizadoSaida;

                                        itemN.listaFluxoContaGerencial.Add(itemG);
                                    }
                                    else
                                    {
                                        var itemG = new FluxoCaixaContaGerencialItemMesDTO();
                                        itemG.DataBaseInicio = primeiraDataSemana.ToShortDateString();
                                        itemG.DataBaseFim = ultimoDiaSemana.ToShortDateString();
                                        itemG.Valor_ProvisaoPagar = itemCat.Valor_ProvisaoPagar;
                                        itemG.Valor_ProvisaoReceber = itemCat.Valor_ProvisaoReceber;
                                        itemG.Valor_RealizadoEntrada = itemCat.Valor_RealizadoEntrada;
                                        itemG.Valor_RealizadoSaida = itemCat.Valor_RealizadoSaida;

                                        itemN.listaFluxoContaGerencial.Add(itemG);
                                    }
                                }
                                else
                                {
                                    var itemN = itemF.listaFluxoItens.Where(x => x.CodigoContaGerencial == itemCat.CodigoContaGerencial && x.CodigoCategoria == itemCat.CodigoCategoria).FirstOrDefault();

                                    if (itemN == null)
                                    {
                                        itemN = new FluxoCaixaItensDTO();

                                        itemN.CodigoCategoria = itemCat.CodigoCategoria;
                                        itemN.DescricaoCategoria = itemCat.DescricaoCategoria;
                                        itemN.ReceitaDespesaCategoria = itemCat.ReceitaDespesaCategoria;
                                        itemN.CodigoContaGerencial = itemCat.CodigoContaGerencial;
                                        itemN.DescricaoContaGerencial = itemCat.DescricaoContaGerencial;

                                        itemF.listaFluxoItens.Add(itemN);

                                        var itemG = new FluxoCaixaContaGerencialItemMesDTO();
                                        itemG.DataBaseInicio = primeiraDataSemana.ToShortDateString();
                                        itemG.DataBaseFim = ultimoDiaSemana.ToShortDateString();
                                        itemG.Valor_ProvisaoPagar = itemCat.Valor_ProvisaoPagar;
                                        itemG.Valor_ProvisaoReceber = itemCat.Valor_ProvisaoReceber;
                                        itemG.Valor_RealizadoEntrada = itemCat.Valor_RealizadoEntrada;
                                        itemG.Valor_RealizadoSaida = itemCat.Valor_RealizadoSaida;

                                        itemN.listaFluxoContaGerencial.Add(itemG);
                                    }
                                    else
                                    {
                                        var itemG = new FluxoCaixaContaGerencialItemMesDTO();
                                        itemG.DataBaseInicio = primeiraDataSemana.ToShortDateString();
                                        itemG.DataBaseFim = ultimoDiaSemana.ToShortDateString();
                                        itemG.Valor_ProvisaoPagar = itemCat.Valor_ProvisaoPagar;
                                        itemG.Valor_ProvisaoReceber = itemCat.Valor_ProvisaoReceber;
                                        itemG.Valor_RealizadoEntrada = itemCat.Valor_RealizadoEntrada;
                                        itemG.Valor_RealizadoSaida = itemCat.Valor_RealizadoSaida;

                                        itemN.listaFluxoContaGerencial.Add(itemG);
                                    }
                                }
                            }
                        }
                    }
                }


                // Reset so the second pass detects its first bucket in the same way and rebuilds
                // the same ends as the first pass.
                primeiraDataSemana = new DateTime();
                        ultimoDiaSemana = new DateTime();

                // Second pass: zero entries are added for buckets that received no row, so each
                // group ends with one entry per bucket.
                foreach (var item in datas)
                {
                    primeiraDataSemana = item;

                    if (fluxoCaixaPeriodo == 2)
                    {
                        if (ultimoDiaSemana.Year == 1)
                        {
                            // Same end rule as the first pass; the padded entries must carry the
                            // same end text as the queried ones.
                            ultimoDiaSemana = item.AddDays(6 - (int)primeiraDataSemana.DayOfWeek);

                            if (ultimoDiaSemana > dataFinal)
                            {
                                ultimoDiaSemana = dataFinal;
                            }
                        }
                        else
                        {
                            ultimoDiaSemana = item.AddDays(6);

                            if (ultimoDiaSemana > dataFinal)
                            {
                                ultimoDiaSemana = dataFinal;
                            }
                        }
                    }
                    else
                    {
                        ultimoDiaSemana = item.AddDays(14);

                        if (ultimoDiaSemana > dataInicial.AddDays(14) || ultimoDiaSemana > dataFinal)
                        {
                            ultimoDiaSemana = dataFinal;
                        }
                    }


                    if (fluxoCaixaPeriodo == 2 || fluxoCaixaPeriodo == 3)
                    {
                        if (fluxoCaixaOrganizacao == 1 && fluxoCaixaApresentacao == 2)
                        {
                            // Pads the summary rows of every location row, not only the first,
                            // matching each bucket by its start text.
                            foreach (var itemGerador in resultado)
                            {
                                var existeIten = itemGerador.listaFluxoItens.Where(x => x.DataInicial == primeiraDataSemana.ToShortDateString()).FirstOrDefault();

                                if (existeIten == null)
                                {
                                    existeIten = new FluxoCaixaItensDTO();
                                    // The zero row takes its location from the method argument,
                                    // not from the location row it is added to.
                                    existeIten.CodigoLocal = codigoLocal;
                                    existeIten.DataInicial = primeiraDataSemana.ToShortDateString();
                                    existeIten.DataFinal = ultimoDiaSemana.ToShortDateString();
                                    existeIten.Valor_ProvisaoPagar = 0;
                                    existeIten.Valor_ProvisaoReceber = 0;
                                    existeIten.Valor_RealizadoEntrada = 0;
                                    existeIten.Valor_RealizadoSaida = 0;

                                    itemGerador.listaFluxoItens.Add(existeIten);

                                    // Sorting by the date parsed from the end date text keeps the
                                    // buckets in calendar order.
                                    itemGerador.listaFluxoItens = itemGerador.listaFluxoItens.OrderBy(x => Convert.ToDateTime(x.DataFinal)).ToList();

                                }

                            }

                            // continue ends the work for this bucket, so the later padding blocks
                            // do not run in this mode.
                            continue;
                        }


                        if (fluxoCaixaPeriodo == 2 || fluxoCaixaPeriodo == 3)
                        {
                            if (fluxoCaixaOrganizacao == 2 && fluxoCaixaApresentacao == 1)
                            {
                                // Pads each category item built in the first pass with a zero
                                // entry for the current bucket when it has none.
                                foreach (var itemGerador in resultado[0].listaFluxoItens)
                                {
                                    var existeIten = itemGerador.listaFluxoContaGerencial.Where(x => x.DataBaseInicio == primeiraDataSemana.ToShortDateString()).FirstOrDefault();

                                    if (existeIten == null)
                                    {
                                        existeIten = new FluxoCaixaContaGerencialItemMesDTO();

                                        existeIten.DataBaseInicio = primeiraDataSemana.ToShortDateString();
                                        existeIten.DataBaseFim = ultimoDiaSemana.ToShortDateString();
                                        existeIten.Valor_ProvisaoPagar = 0;
                                        existeIten.Valor_ProvisaoReceber = 0;
                                        existeIten.Valor_RealizadoEntrada = 0;
                                        existeIten.Valor_RealizadoSaida = 0;

                                        itemGerador.listaFluxoContaGerencial.Add(existeIten);

                                        // Ordered by the start text, compared as strings rather
                                        // than as dates.
                                        itemGerador.listaFluxoContaGerencial = itemGerador.listaFluxoContaGerencial.OrderBy(x => x.DataBaseInicio).ToList();

                                    }
                                }

                                continue;
                            }

                            if (fluxoCaixaPeriodo == 2 || fluxoCaixaPeriodo == 3)
                            {
                                if (fluxoCaixaOrganizacao == 3 && fluxoCaixaApresentacao == 1)
                                {
                                    // Organization 3 pads the tree: each conta gerencial item
                                    // under each category gets a zero entry for the current bucket
                                    // when it lacks one.
                                    foreach (var data in datas)
                                    {
                                        foreach (var geraZerado in resultado[0].listaFluxoCategoria)
                                        {
                                            // Items with conta gerencial 1100000, 1000000, 8000000
                                            // or 9000000 are skipped, so they keep only the
                                            // buckets the query returned. ToList materializes the
                                            // filtered items into a new list before the loop.
                                            foreach (var itemGerador in geraZerado.listaFluxoItens.Where(c => c.CodigoContaGerencial != 1100000
                                           && c.CodigoContaGerencial != 1000000 && c.CodigoContaGerencial != 8000000
                                           && c.CodigoContaGerencial != 9000000).ToList())
                                            {
                                                var existeIten = itemGerador.listaFluxoContaGerencial.Where(x => x.DataBaseInicio == primeiraDataSemana.ToShortDateString()).FirstOrDefault();

                                                if (existeIten == null)
                                                {
                                                    existeIten = new FluxoCaixaContaGerencialItemMesDTO();

                                                    existeIten.DataBaseInicio = primeiraDataSemana.ToShortDateString();
                                                    existeIten.DataBaseFim = ultimoDiaSemana.ToShortDateString();
                                                    existeIten.Valor_ProvisaoPagar = 0;
                                                    existeIten.Valor_ProvisaoReceber = 0;
                                                    existeIten.Valor_RealizadoEntrada = 0;
                                                    existeIten.Valor_RealizadoSaida = 0;

                                                    itemGerador.listaFluxoContaGerencial.Add(existeIten);

                                                    itemGerador.listaFluxoContaGerencial = itemGerador.listaFluxoContaGerencial.OrderBy(x => x.DataBaseInicio).ToList();

                                                }
                                            }
                                        }
                                    }

                                    // continue skips the flat padding below for this mode.
                                    continue;
                                }

                                // Every other combination pads the flat items of the first
                                // location, such as the conta gerencial items of organization 1
                                // with presentation 1.
                                foreach (var itemGerador in resultado[0].listaFluxoItens)
                                {
                                    var existeIten = itemGerador.listaFluxoContaGerencial.Where(x => x.DataBaseInicio == primeiraDataSemana.ToShortDateString()).FirstOrDefault();

                                    if (existeIten == null)
                                    {
                                        existeIten = new FluxoCaixaContaGerencialItemMesDTO();

                                        existeIten.DataBaseInicio = primeiraDataSemana.ToShortDateString();
                                        existeIten.DataBaseFim = ultimoDiaSemana.ToShortDateString();
                                        existeIten.Valor_ProvisaoPagar = 0;
                                        existeIten.Valor_ProvisaoReceber = 0;
                                        existeIten.Valor_RealizadoEntrada = 0;
                                        existeIten.Valor_RealizadoSaida = 0;

                                        itemGerador.listaFluxoContaGerencial.Add(existeIten);

                                        itemGerador.listaFluxoContaGerencial = itemGerador.listaFluxoContaGerencial.OrderBy(x => x.DataBaseInicio).ToList();

                                    }
                                }
                            }
                        }
                    }

                }
            }
            else
            {
                // Monthly report: months are collected from the range, each month is queried with
                // its own bounds, and missing months are then padded.
                if (fluxoCaixaPeriodo == 4)
                {
                    List<DateTime> datas = new List<DateTime>();

                    // The first day of the month after the final date, minus one day. A final
                    // date of 10/05 gives 31/05, the last day of the final date's month.
                    DateTime d = new DateTime(fluxoCaixaDataFinal.Year, fluxoCaixaDataFinal.Month, 1).AddMonths(1);
                    DateTime ultimoDiaMes = d.AddDays(-1);

                    
                    // Starts at the raw start date, not at the first of its month; only its year
                    // and month are used.
                    DateTime primeiroDiaMes = fluxoCaixaDataInicial;

                    // Organization 3 with presentation 2 queries once, with a single bucket from
                    // the first day of the start month to the end of the final month.
                    if (fluxoCaixaOrganizacao == 3 && fluxoCaixaApresentacao == 2)
                    {
                        datas.Add(new DateTime(primeiroDiaMes.Year, primeiroDiaMes.Month, 1));
                    }
                    else
                    {
                        // First day of each month touched by the range. A start of 15/03 with a
                        // bound of 31/05 gives March, April and May. 15/06 is past the bound, so
                        // June is not added.
                        while (primeiroDiaMes <= ultimoDiaMes)
                        {
                            datas.Add(new DateTime(primeiroDiaMes.Year, primeiroDiaMes.Month, 1));
                            // AddMonths keeps the day when it can and otherwise uses the last day
                            // of the shorter month. From 31/01 it goes to the end of February,
                            // which still falls in February, so no month is skipped.
                            primeiroDiaMes = primeiroDiaMes.AddMonths(1);
                        }
                    }

                    foreach (DateTime data in datas)
                    {
                        DateTime primeiraDataMes = data;
                        DateTime ultimaDataMes = new DateTime();

                        if (fluxoCaixaOrganizacao == 3 && fluxoCaixaApresentacao == 2)
                        {

                            // The single bucket ends on the last day of the final month, so it
                            // spans every month of the range.
                            ultimaDataMes = ultimoDiaMes;
                        }
                        else
                        {
                            // The first day of the next month minus one day is this month's last
                            // day: 01/02 gives 28/02 or 29/02.
                            d = data.AddMonths(1);

                            ultimaDataMes = d.AddDays(-1);

                        }

                        parametrosS = new List<object>();

                        parametrosS.Add(primeiraDataMes);
                        parametrosS.Add(ultimaDataMes);
                        parametrosS.Add(codigoEmpresa);
                        parametrosS.Add(codigoLocal);
                        parametrosS.AddRange(paramentros.Skip(4));
                        // Index 8 holds the report end copied from paramentros[1]; it is raised
                        // when this bucket ends later than that.
                        if (ultimaDataMes > (DateTime)paramentros[1]) parametrosS[8] = ultimaDataMes;

                        if (fluxoCaixaOrganizacao == 1)
                        {

                            if (fluxoCaixaApresentacao == 2)
                            {
                                // Per-location monthly summary, stamped with the month's bounds as
                                // short date text.
                                sqlRetorno = BuscaFluxoCaixaMensalLocalSintetico(parametrosS);

                                foreach (var itemFluxoSintetico in fluxoCaixaRepo.ComandoSql(sqlRetorno, parametrosS).ToList())
                                {
                                    itemFluxoSintetico.DataInicial = primeiraDataMes.ToShortDateString();
                                    itemFluxoSintetico.DataFinal = ultimaDataMes.ToShortDateString();
                                    resultado[0].listaFluxoItens.Add(itemFluxoSintetico);
                                }
                            }
                            else
                            {
                                if (fluxoCaixaApresentacao == 1)
                                {
                                    // Folded by conta gerencial with one entry per month, keyed by
                                    // the month number in Mes.
                                    sqlRetorno = FluxoCaixaGerencialMensal(parametrosS);

                                    foreach (var itemCat in fluxoCaixaRepo.ComandoSql(sqlRetorno, parametrosS).ToList())
                                    {
                                        var itemF = resultado[0].listaFluxoItens.Where(c => c.CodigoContaGerencial == itemCat.CodigoContaGerencial).FirstOrDefault();

                                        if (itemF != null)
                                        {
                                            var itemG = new FluxoCaixaContaGerencialItemMesDTO();
                                            // An entry for an existing item carries only Mes and
                                            // the amounts.
                                            itemG.Mes = primeiraDataMes.Month;
                                            itemG.Valor_ProvisaoPagar = itemCat.Valor_ProvisaoPagar;
                                            itemG.Valor_ProvisaoReceber = itemCat.Valor_ProvisaoReceber;
                                            itemG.Valor_RealizadoEntrada = itemCat.Valor_RealizadoEntrada;
                                            itemG.Valor_RealizadoSaida = itemCat.Valor_RealizadoSaida;

                                            itemF.listaFluxoContaGerencial.Add(itemG);
                                        }
                                        else
                                        {
                                            // A new conta gerencial item also records the row's
                                            // location. Its first entry gets DataInicial and both
                                            // bound texts, which the entries for later months do
                                            // not.
                                            itemF = new FluxoCaixaItensDTO();
                                            itemF.CodigoLocal = itemCat.CodigoLocal;
                                            itemF.CodigoContaGerencial = itemCat.CodigoContaGerencial;
                                            itemF.DescricaoContaGerencial = itemCat.DescricaoContaGerencial;
                                            itemF.ReceitaDespesaCategoria = itemCat.ReceitaDespesaCategoria;

                                            resultado[0].listaFluxoItens.Add(itemF);


                                            var itemG = new FluxoCaixaContaGerencialItemMesDTO();
                                            itemG.Mes = primeiraDataMes.Month;
                                            itemG.DataInicial = primeiraDataMes;
                                            itemG.DataBaseInicio = primeiraDataMes.ToShortDateString();
                                            itemG.DataBaseFim = ultimaDataMes.ToShortDateString();
                                            itemG.Valor_ProvisaoPagar = itemCat.Valor_ProvisaoPagar;
                                            itemG.Valor_ProvisaoReceber = itemCat.Valor_ProvisaoReceber;
                                            itemG.Valor_RealizadoEntrada = itemCat.Valor_RealizadoEntrada;
                                            itemG.Valor_RealizadoSaida = itemCat.Valor_RealizadoSaida;

                                            itemF.listaFluxoContaGerencial.Add(itemG);
                                        }
                                    }


                                }
                            }
                        }
                        else
                        {
                            if (fluxoCaixaOrganizacao == 2)
                            {
                                // With organization 2, any presentation groups this builder's rows
                                // by category, one Mes entry per month.
                                sqlRetorno = BuscaFluxoCaixaSemanalCategoriaSintetico(parametrosS);

                                foreach (var itemCat in fluxoCaixaRepo.ComandoSql(sqlRetorno, parametrosS).ToList())
                                {
                                    var itemF = resultado[0].listaFluxoItens.Where(c => c.CodigoCategoria == itemCat.CodigoCategoria).FirstOrDefault();

                                    if (itemF != null)
                                    {
                                        var itemG = new FluxoCaixaContaGerencialItemMesDTO();
                                        itemG.Mes = primeiraDataMes.Month;
                                        itemG.Valor_ProvisaoPagar = itemCat.Valor_ProvisaoPagar;
                                        itemG.Valor_ProvisaoReceber = itemCat.Valor_ProvisaoReceber;
                                        itemG.Valor_RealizadoEntrada = itemCat.Valor_RealizadoEntrada;
                                        itemG.Valor_RealizadoSaida = itemCat.Valor_RealizadoSaida;
                                        itemF.listaFluxoContaGerencial.Add(itemG);
                                    }
                                    else
                                    {
                                        // A new category item holds only the category fields; its
                                        // amounts live in its Mes entries.
                                        itemF = new FluxoCaixaItensDTO();
                                        itemF.CodigoCategoria = itemCat.CodigoCategoria;
                                        itemF.DescricaoCategoria = itemCat.DescricaoCategoria;
                                        itemF.ReceitaDespesaCategoria = itemCat.ReceitaDespesaCategoria;

                                        resultado[0].listaFluxoItens.Add(itemF);

                                        var itemG = new FluxoCaixaContaGerencialItemMesDTO();
                                        itemG.Mes = primeiraDataMes.Month;
                                        itemG.Valor_ProvisaoPagar = itemCat.Valor_ProvisaoPagar;
                                        itemG.Valor_ProvisaoReceber = itemCat.Valor_ProvisaoReceber;
                                        itemG.Valor_RealizadoEntrada = itemCat.Valor_RealizadoEntrada;
                                        itemG.Valor_RealizadoSaida = itemCat.Valor_RealizadoSaida;
                                        itemF.listaFluxoContaGerencial.Add(itemG);
                                    }
                                }
                            }
                            else
                            {
                                if (fluxoCaixaOrganizacao == 3)
                                {
                                    // Organization 3 builds the category, conta gerencial, month
                                    // tree. With presentation 2 there is a single bucket, so every
                                    // entry gets the start month's number.
                                    sqlRetorno = FluxoCaixaGerencialMensal(parametrosS);

                                    foreach (var itemCat in fluxoCaixaRepo.ComandoSql(sqlRetorno, parametrosS).ToList())
                                    {

                                        // Finds the category node by CodigoCategoria, creating it
                                        // on that category's first row.
                                        var itemF = resultado[0].listaFluxoCategoria.Where(c => c.CodigoCategoria == itemCat.CodigoCategoria).FirstOrDefault();

                                        if (itemF == null)
                                        {
                                            itemF = new FluxoCaixaCategoriaDTO();

                                            itemF.CodigoCategoria = itemCat.CodigoCategoria;
                                            itemF.DescricaoCategoria = itemCat.DescricaoCategoria;
                                            itemF.ReceitaDespesaCategoria = itemCat.ReceitaDespesaCategoria;

                                            resultado[0].listaFluxoCategoria.Add(itemF);

                                            var itemN = itemF.listaFluxoItens.Where(c => c.CodigoContaGerencial == itemCat.CodigoContaGerencial
                                            && c.CodigoCategoria == itemCat.CodigoCategoria).FirstOrDefault();

                                            if (itemN == null)
                                            {
                                                itemN = new FluxoCaixaItensDTO();

                                                itemN.CodigoCategoria = itemCat.CodigoCategoria;
                                                itemN.DescricaoCategoria = itemCat.DescricaoCategoria;
                                                itemN.ReceitaDespesaCategoria = itemCat.ReceitaDespesaCategoria;
                                                itemN.CodigoContaGerencial = itemCat.CodigoContaGerencial;
                                                itemN.DescricaoContaGerencial = itemCat.DescricaoContaGerencial;

                                                itemF.listaFluxoItens.Add(itemN);

                                                var itemG = new FluxoCaixaContaGerencialItemMesDTO();
                                                // Entries of this tree carry only Mes and the
                                                // amounts, with no dates or date text.
                                                itemG.Mes = primeiraDataMes.Month;
                                                itemG.Valor_ProvisaoPagar = itemCat.Valor_ProvisaoPagar;
                                                itemG.Valor_ProvisaoReceber = itemCat.Valor_ProvisaoReceber;
                                                itemG.Valor_RealizadoEntrada = itemCat.Valor_RealizadoEntrada;
                                                itemG.Valor_RealizadoSaida = itemCat.Valor_RealizadoSaida;
                                                itemN.listaFluxoContaGerencial.Add(itemG);
                                            }
                                            else
                                            {
                                                var itemG = new FluxoCaixaContaGerencialItemMesDTO();
                                                itemG.Mes = primeiraDataMes.Month;
                                                itemG.Valor_ProvisaoPagar = itemCat.Valor_ProvisaoPagar;
                                                itemG.Valor_ProvisaoReceber = itemCat.Valor_ProvisaoReceber;
                                                itemG.Valor_RealizadoEntrada = itemCat.Valor_RealizadoEntrada;
                                                itemG.Valor_RealizadoSaida = itemCat.Valor_RealizadoSaida;
                                                itemN.listaFluxoContaGerencial.Add(itemG);
                                            }
                                        }
                                        else
                                        {
                                            var itemN = itemF.listaFluxoItens.Where(c => c.CodigoContaGerencial == itemCat.CodigoContaGerencial
                                            && c.CodigoCategoria == itemCat.CodigoCategoria).FirstOrDefault();

                                            if (itemN == null)
                                            {

                                                itemN = new FluxoCaixaItensDTO();

                                                itemN.CodigoCategoria = itemCat.CodigoCategoria;
                                                itemN.DescricaoCategoria = itemCat.DescricaoCategoria;
                                                itemN.ReceitaDespesaCategoria = itemCat.ReceitaDespesaCategoria;
                                                itemN.CodigoContaGerencial = itemCat.CodigoContaGerencial;
                                                itemN.DescricaoContaGerencial = itemCat.DescricaoContaGerencial;

                                                itemF.listaFluxoItens.Add(itemN);

                                                var itemG = new FluxoCaixaContaGerencialItemMesDTO();
                                                itemG.Mes = primeiraDataMes.Month;
                                                itemG.Valor_ProvisaoPagar = itemCat.Valor_ProvisaoPagar;
                                                itemG.Valor_ProvisaoReceber = itemCat.Valor_ProvisaoReceber;
                                                itemG.Valor_RealizadoEntrada = itemCat.Valor_RealizadoEntrada;
                                                itemG.Valor_RealizadoSaida = itemCat.Valor_RealizadoSaida;
                                                itemN.listaFluxoContaGerencial.Add(itemG);
                                            }
                                            else
                                            {
                                                var itemG = new FluxoCaixaContaGerencialItemMesDTO();
                                                itemG.Mes = primeiraDataMes.Month;
                                                itemG.Valor_ProvisaoPagar = itemCat.Valor_ProvisaoPagar;
                                                itemG.Valor_ProvisaoReceber = itemCat.Valor_ProvisaoReceber;
                                                itemG.Valor_RealizadoEntrada = itemCat.Valor_RealizadoEntrada;
                                                itemG.Valor_RealizadoSaida = itemCat.Valor_RealizadoSaida;
                                                itemN.listaFluxoContaGerencial.Add(itemG);
                                            }
                                        }

                                    }

                                }
                            }
                        }
                    }



                    // Tree padding for organization 3 with presentation 1: every conta gerencial
                    // item, except the four codes also skipped in the weekly pass, gets a zero
                    // entry for each month it lacks, kept sorted by Mes.
                    if (fluxoCaixaPeriodo == 4 && fluxoCaixaOrganizacao == 3 && fluxoCaixaApresentacao == 1)
                    {
                        foreach (var item in datas)
                        {
                            foreach (var geraZerado in resultado[0].listaFluxoCategoria)
                            {
                                foreach (var itemGerador in geraZerado.listaFluxoItens.Where(c => c.CodigoContaGerencial != 1100000
                                           && c.CodigoContaGerencial != 1000000 && c.CodigoContaGerencial != 8000000
                                           && c.CodigoContaGerencial != 9000000).ToList())
                                {
                                    // Entries are found by month number alone, 1 to 12, not by
                                    // year.
                                    var existeIten = itemGerador.listaFluxoContaGerencial.Where(x => x.Mes == item.Month).FirstOrDefault();

                                    if (existeIten == null)
                                    {
                                        existeIten = new FluxoCaixaContaGerencialItemMesDTO();

                                        existeIten.Mes = item.Month;
                                        existeIten.Valor_ProvisaoPagar = 0;
                                        existeIten.Valor_ProvisaoReceber = 0;
                                        existeIten.Valor_RealizadoEntrada = 0;
                                        existeIten.Valor_RealizadoSaida = 0;

                                        itemGerador.listaFluxoContaGerencial.Add(existeIten);

                                        itemGerador.listaFluxoContaGerencial = itemGerador.listaFluxoContaGerencial.OrderBy(x => x.Mes).ToList();

                                    }
                                }
                            }

                        }
                    }
                    else
                    {
                        // Presentation 1 pads the flat items of the first location by month
                        // number; the zero entry also records the month's first day in
                        // DataInicial.
                        if (fluxoCaixaApresentacao == 1)
                        {
                            foreach (DateTime data in datas)
                            {
                                DateTime primeiraDataMes = data;

                                foreach (var itemGerador in resultado[0].listaFluxoItens)
                                {
                                    // The lookup is by Mes only, the same key the query entries
                                    // were given above.
                                    var existeIten = itemGerador.listaFluxoContaGerencial.Where(x => x.Mes == primeiraDataMes.Month).FirstOrDefault();

                                    if (existeIten == null)
                                    {
                                        existeIten = new FluxoCaixaContaGerencialItemMesDTO();

                                        existeIten.Mes = primeiraDataMes.Month;
                                        existeIten.DataInicial = primeiraDataMes;
                                        existeIten.Valor_ProvisaoPagar = 0;
                                        existeIten.Valor_ProvisaoReceber = 0;
                                        existeIten.Valor_RealizadoEntrada = 0;
                                        existeIten.Valor_RealizadoSaida = 0;

                                        itemGerador.listaFluxoContaGerencial.Add(existeIten);

                                        itemGerador.listaFluxoContaGerencial = itemGerador.listaFluxoContaGerencial.OrderBy(x => x.Mes).ToList();

                                    }
                                }
                            }
                        }
                        else
                        {
                            // Presentation 2 pads the summary items of every location row,
                            // matching by the month's start text.
                            foreach (DateTime data in datas)
                            {
                                DateTime primeiraDataMes = data;

                                foreach (var geraZerado in resultado)
                                {
                                    var existeIten = geraZerado.listaFluxoItens.Where(x => x.DataInicial == primeiraDataMes.ToShortDateString()).FirstOrDefault();

                                    if (existeIten == null)
                                    {
                                        // The padded row ends on the last day of its own month.
                                        d = primeiraDataMes.AddMonths(1);
                                        DateTime ultimaDataMes = d.AddDays(-1);

                                        existeIten = new FluxoCaixaItensDTO();

                                        existeIten.DataInicial = primeiraDataMes.ToShortDateString();
                                        existeIten.DataFinal = ultimaDataMes.ToShortDateString();
                                        existeIten.Valor_ProvisaoPagar = 0;
                                        existeIten.Valor_ProvisaoReceber = 0;
                                        existeIten.Valor_RealizadoEntrada = 0;
                                        existeIten.Valor_RealizadoSaida = 0;

                                        geraZerado.listaFluxoItens.Add(existeIten);

                                        // Ordered by the start text, compared as strings.
                                        geraZerado.listaFluxoItens = geraZerado.listaFluxoItens.OrderBy(x => x.DataInicial).ToList();

                                    }
                                }

                            }
                        }
                    }
                }
            }

            ///// APURAÇÃO SALDOS
            foreach (var retornoSaldo in saldosFCRepo.ComandoSql(escopoSaldo, paramentros).ToList())
            {
                // Balances use paramentros, so {0} and {1} are the report range, widened to whole
                // months for period 4, and not a bucket's range. The rows are attached to the
                // first location only.
                resultado[0].listaFluxoSaldos.Add(retornoSaldo);
            }

            // The second balance query supplies SaldoInicial for the accounts already listed by
            // the first.
            foreach (var retornoSaldoSintetico in saldosFCRepo.ComandoSql(escopoSaldoSintetico, paramentros).ToList())
            {
                // Matched on location and checking account; DefaultIfEmpty(null) followed by
                // FirstOrDefault gives null when no row from the first query matches.
                var itemSaldo = resultado[0].listaFluxoSaldos.Where(c => c.CodigoLocal == retornoSaldoSintetico.CodigoLocal
                && c.ContaCorrente == retornoSaldoSintetico.ContaCorrente).DefaultIfEmpty(null).FirstOrDefault();
                
                if (itemSaldo == null)
                {
                    resultado[0].listaFluxoSaldos.Add(itemSaldo);
                }
                else
                {
                    // Only SaldoInicial is copied; Saldo and the other fields keep the values from
                    // the first balance query.
                    itemSaldo.SaldoInicial = retornoSaldoSintetico.SaldoInicial;
                }

            }

            // The list built above is returned, with most of the report hung on its first row.
            return resultado;
        }
    }
}
