/*
 * Computes ICMS assessment totals for one branch over a date range with raw SQL against the
 * invoice tables, then replaces that branch's stored assessment records for the range with the new
 * totals. BuscarIcms picks one of three query shapes from periodo: the whole range, two halves of
 * a month, or three ten-day windows. Each shape yields at most one row of credit, credit
 * adjustment, debit and debit adjustment sums per window, which it hands to Incluir. Incluir
 * deletes the stored records lying inside the range and inserts one ApuracaoIcms per window, so
 * both methods must derive the same window boundaries from dataInicial. BuscarDifal runs
 * separately, returning per-state difal sums without storing anything.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.SPED;
using MelbeTro.Domain.Entities.SPED.SpedFiscal;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace MelbeTro.Application
{
    /// <summary>
    /// The class keeps no fields. Every method builds its own repository over a fresh
    /// MelbeTroContext, so BuscarIcms reads through one context and Incluir, which it calls, writes
    /// through another; nothing tracked in one is seen by the other.
    /// </summary>
    public class ApuracaoIcmsAppService : IApuracaoIcmsAppService
    {
        /// <summary>
        /// Builds a positional parameter list, runs the query chosen by periodo (1, 2 or 3) and
        /// passes the resulting rows to Incluir, returning whatever entities Incluir stored. The
        /// three if blocks are independent and at most one can match. Any other periodo value
        /// leaves result empty, yet Incluir is still called, so the stored records inside the range
        /// are deleted and none are inserted. If the branch has no invoice in
        /// dataInicial..dataFinal, the outer query returns no row and the outcome is the same.
        /// </summary>
        public List<ApuracaoIcms> BuscarIcms(long codigoLocal, int periodo, DateTime dataInicial, DateTime dataFinal)
        {
            // The window boundaries come from the month and year of dataInicial only; dataFinal's
            // month plays no part in them. For dataInicial = 10 Feb 2024, mesAtual is 2, anoAtual
            // is 2024 and qtdDias is 29, because 2024 is a leap year.
            int mesAtual = dataInicial.Month;
            int anoAtual = dataInicial.Year;
            int qtdDias = DateTime.DaysInMonth(dataInicial.Year, dataInicial.Month);

            // The DTO rows are filled from the SQL result, so the column aliases in the queries
            // below (loc_id, Periodo, valorCredito1, AjusteDebito3 and so on) are what connects
            // the query to the fields that Incluir later reads.
            RepositoryBase<ApuracaoIcmsDTO> repository = new RepositoryBase<ApuracaoIcmsDTO>(new MelbeTroContext());

            // Each {n} placeholder in the SQL refers to the element at index n of this list, so
            // the order of the Add calls fixes its meaning: {0} is the branch, {1} is dataInicial
            // and {2} is dataFinal. The periodo 2 and 3 branches append their window dates
            // afterwards, which is why their window placeholders start at {3}.
            List<object> parametros = new List<object>();
            parametros.Add(codigoLocal);
            parametros.Add(dataInicial);
            parametros.Add(dataFinal);

            // Stays empty when no periodo branch runs, which Incluir treats as a run with nothing
            // to insert.
            var result = new List<ApuracaoIcmsDTO>();
            // Monthly run. The outer query groups by loc_id and filters to one branch, so it
            // returns at most one row. The query returns no row when the branch has no invoice in
            // the range. Each correlated subquery is wrapped in coalesce so that a period with no
            // matching items yields 0 instead of null. Regular credits and debits are operations
            // without a taj_id. Adjustments are operations linked to a taj_id. ntf_tipooperacao 0
            // feeds the credit columns and 1 feeds the debit columns, and only invoices with
            // ntf_status 1 are counted. The credit column sums ICMS only when the branch's
            // contributor type is 2 and the item CST is not 10, 30 or 70; every other row
            // contributes 0. The regular debit here subtracts the deferred ICMS from each item.
            // Dates are cast to Date, so every invoice issued on the final day counts whatever its
            // time.
            if (periodo == 1)
            {
                // In this shape the subqueries use {1} and {2}, the caller's own dates, so the
                // monthly totals cover exactly the range passed in. That range need not be a
                // calendar month. The query fills only the columns with suffix 1, and the 'Mensal'
                // literal is the value that Incluir compares against to choose one record spanning
                // the whole range.
                var comandoSql = "select NotaFiscal.loc_id, 'Mensal' as Periodo, " +
                                 "           coalesce((select sum(case when (Local.loc_tipocontribuinte = 2 and NfItemIcms.nig_cst not in ('10','30','70')) then coalesce(nfitemicms.nig_valoricms,0) else 0 end) " +
                                 "           from NotaFiscal as NfCred " +
                                 "           left join NotaFiscalItem on(NfCred.ntf_id = notafiscalitem.ntf_id) " +
                                 "           left join NfItemIcms on(NotaFiscalItem.nfi_id = NfItemIcms.nfi_id) " +
                                 "           left join OperacaoDebitoCredito on (OperacaoDebitoCredito.odc_id = NfCred.odc_id) " +
                                 "           left join TabelaAjuste53 on(OperacaoDebitoCredito.taj_id = TabelaAjuste53.taj_id) " +
                                 "           inner join Local on(local.loc_id = notafiscal.loc_id) " +
                                 "           where NfCred.ntf_tipooperacao = 0 and NfCred.loc_id = NotaFiscal.loc_id and NfCred.ntf_status = 1 " +
                                 "           and OperacaoDebitoCredito.taj_id is null" +
                                 "           and cast(NfCred.ntf_dataemissao as Date) between {1} and {2}),0) as valorCredito1, " +
                                 " " +
                                 " " +
                                 "           coalesce((select sum(coalesce(nfitemicms.nig_valoricms,0))" +
                                 "           from NotaFiscal as NfAjusteCred" +
                                 "           left join NotaFiscalItem on(NfAjusteCred.ntf_id = notafiscalitem.ntf_id) " +
                                 "           left join NfItemIcms on(NotaFiscalItem.nfi_id = NfItemIcms.nfi_id) " +
                                 "           left join OperacaoDebitoCredito on (OperacaoDebitoCredito.odc_id = NfAjusteCred.odc_id)" +
                                 "           left join TabelaAjuste53 on(OperacaoDebitoCredito.taj_id = TabelaAjuste53.taj_id) " +
                                 "           where NfAjusteCred.ntf_tipooperacao = 0 and NfAjusteCred.loc_id = NotaFiscal.loc_id and NfAjusteCred.ntf_status = 1 " +
                                 "           and OperacaoDebitoCredito.taj_id is not null" +
                                 "           and cast(NfAjusteCred.ntf_dataemissao as Date) between {1} and {2}),0) as AjusteCredito1," +

                                 "           coalesce((select sum(coalesce((nfitemicms.nig_valoricms - coalesce(nfitemicms.nig_valoricmsdiferimento,0)),0)) " +
                                 "           from NotaFiscal as NfDeb" +
                                 "           left join NotaFiscalItem on(NfDeb.ntf_id = notafiscalitem.ntf_id) " +
                                 "           left join NfItemIcms on(NotaFiscalItem.nfi_id = NfItemIcms.nfi_id) " +
                                 "           left join OperacaoDebitoCredito on (OperacaoDebitoCredito.odc_id = NfDeb.odc_id) " +
                                 "           left join TabelaAjuste53 on(OperacaoDebitoCredito.taj_id = TabelaAjuste53.taj_id) " +
                                 "           where NfDeb.ntf_tipooperacao = 1 and NfDeb.loc_id = NotaFiscal.loc_id and NfDeb.ntf_status = 1 " +
                                 "           and OperacaoDebitoCredito.taj_id is null" +
                                 "           and cast(NfDeb.ntf_dataemissao as Date) between {1} and {2}),0) as valorDebito1," +

                                 "           coalesce(((select sum((nfitemicms.nig_valoricms)) " +
                                 "           from NotaFiscal as NfAjusteDeb" +
                                 "           left join NotaFiscalItem on(NfAjusteDeb.ntf_id = notafiscalitem.ntf_id) " +
                                 "           left join NfItemIcms on(NotaFiscalItem.nfi_id = NfItemIcms.nfi_id) " +
                                 "           left join OperacaoDebitoCredito on (OperacaoDebitoCredito.odc_id = NfAjusteDeb.odc_id) " +
                                 "           left join TabelaAjuste53 on(OperacaoDebitoCredito.taj_id = TabelaAjuste53.taj_id) " +
                                 "           where NfAjusteDeb.ntf_tipooperacao = 1 and NfAjusteDeb.loc_id = NotaFiscal.loc_id and NfAjusteDeb.ntf_status = 1 " +
                                 "           and OperacaoDebitoCredito.taj_id is not null" +
                                 "           and cast(NfAjusteDeb.ntf_dataemissao as Date) between {1} and {2})),0) as AjusteDebito1" +

                                 "           from NotaFiscal" +
                                 "           where NotaFiscal.loc_id = {0} and cast(notafiscal.ntf_dataemissao as Date) between {1} and {2}" +
                                 "           group by NotaFiscal.loc_id";
                // ToList runs the query right away and copies its rows into result, so the context
                // is no longer needed for reading once this returns.
                result = repository.ComandoSql(comandoSql, parametros).ToList();
            }
            // Fortnightly run: the month of dataInicial is split at day 15 and every figure is
            // computed once for each half.
            if (periodo == 2)
            {
                // The first half always runs from day 1 to day 15, and the second from day 16 to
                // the last day of the month. April gives 16 to 30 and February 2023 gives 16 to
                // 28. These DateTime values have no time part, so each bound is midnight of its
                // day.
                DateTime dt1 = new DateTime(anoAtual, mesAtual, 1);
                DateTime dt2 = new DateTime(anoAtual, mesAtual, 15);
                DateTime dt3 = new DateTime(anoAtual, mesAtual, 16);
                DateTime dt4 = new DateTime(anoAtual, mesAtual, qtdDias);

                // The order gives dt1 = {3}, dt2 = {4}, dt3 = {5} and dt4 = {6}. Inserting or
                // reordering an Add here shifts every window placeholder in the query below.
                parametros.Add(dt1);
                parametros.Add(dt2);
                parametros.Add(dt3);
                parametros.Add(dt4);

                // Produces eight sums: the columns with suffix 1 are filtered by {3}..{4} (first
                // half) and those with suffix 2 by {5}..{6} (second half). The outer where still
                // uses {1}..{2}, so a row only appears when the branch has an invoice somewhere in
                // dataInicial..dataFinal, even though the sums use the month windows. Regular
                // debit columns here sum nig_valoricms as stored. The 'Quinzenal' literal must
                // match the string Incluir tests in order to store two records.
                var comandoSql = "select NotaFiscal.loc_id, 'Quinzenal' as Periodo, " +
                                "                           coalesce((select sum(case when (Local.loc_tipocontribuinte = 2 and NfItemIcms.nig_cst not in ('10','30','70')) then coalesce(nfitemicms.nig_valoricms,0) else 0 end)" +
                                "                           from NotaFiscal as NfCred" +
                                "                           left join NotaFiscalItem on(NfCred.ntf_id = notafiscalitem.ntf_id) " +
                                "                           left join NfItemIcms on(NotaFiscalItem.nfi_id = NfItemIcms.nfi_id) " +
                                "                           left join OperacaoDebitoCredito on(OperacaoDebitoCredito.odc_id = NfCred.odc_id)" +
                                "                           left join TabelaAjuste53 on(OperacaoDebitoCredito.taj_id = TabelaAjuste53.taj_id) " +
                                "                           inner join Local on(local.loc_id = notafiscal.loc_id) " +
                                "                           where NfCred.ntf_tipooperacao = 0 and NfCred.loc_id = NotaFiscal.loc_id and NfCred.ntf_status = 1" +
                                "                           and OperacaoDebitoCredito.taj_id is null" +
                                "                           and NfCred.ntf_dataemissao between {3} and {4}),0) as valorCredito1, " +
                                "   " +
                                "                           coalesce((select sum(coalesce(nfitemicms.nig_valoricms, 0))" +
                                "                           from NotaFiscal as NfAjusteCred" +
                                "                           left join NotaFiscalItem on(NfAjusteCred.ntf_id = notafiscalitem.ntf_id) " +
                                "                           left join NfItemIcms on(NotaFiscalItem.nfi_id = NfItemIcms.nfi_id) " +
                                "                           left join OperacaoDebitoCredito on(OperacaoDebitoCredito.odc_id = NfAjusteCred.odc_id)" +
                                "                           left join TabelaAjuste53 on(OperacaoDebitoCredito.taj_id = TabelaAjuste53.taj_id) " +
                                "                           where NfAjusteCred.ntf_tipooperacao = 0 and NfAjusteCred.loc_id = NotaFiscal.loc_id and NfAjusteCred.ntf_status = 1" +
                                "                           and OperacaoDebitoCredito.taj_id is not null" +
                                "                           and NfAjusteCred.ntf_dataemissao between  {3} and {4}),0) as AjusteCredito1," +

                                "                           coalesce((select sum(coalesce(nfitemicms.nig_valoricms, 0))" +
                                "                           from NotaFiscal as NfDeb" +
                                "                           left join NotaFiscalItem on(NfDeb.ntf_id = notafiscalitem.ntf_id) " +
                                "                           left join NfItemIcms on(NotaFiscalItem.nfi_id = NfItemIcms.nfi_id) " +
                                "                           left join OperacaoDebitoCredito on(OperacaoDebitoCredito.odc_id = NfDeb.odc_id)" +
                                "                           left join TabelaAjuste53 on(OperacaoDebitoCredito.taj_id = TabelaAjuste53.taj_id) " +
                                "                           where NfDeb.ntf_tipooperacao = 1 and NfDeb.loc_id = NotaFiscal.loc_id and NfDeb.ntf_status = 1" +
                                "                           and OperacaoDebitoCredito.taj_id is null        " +
                                "                           and NfDeb.ntf_dataemissao between  {3} and {4}),0) as valorDebito1," +

                                "                           coalesce((select sum(coalesce(nfitemicms.nig_valoricms, 0))" +
                                "                           from NotaFiscal as NfAjusteDeb" +
                                "                           left join NotaFiscalItem on(NfAjusteDeb.ntf_id = notafiscalitem.ntf_id) " +
                                "                           left join NfItemIcms on(NotaFiscalItem.nfi_id = NfItemIcms.nfi_id) " +
                                "                           left join OperacaoDebitoCredito on(OperacaoDebitoCredito.odc_id = NfAjusteDeb.odc_id)" +
                                "                           left join TabelaAjuste53 on(OperacaoDebitoCredito.taj_id = TabelaAjuste53.taj_id)" +
                                "                           where NfAjusteDeb.ntf_tipooperacao = 1 and NfAjusteDeb.loc_id = NotaFiscal.loc_id and NfAjusteDeb.ntf_status = 1" +
                                "                           and OperacaoDebitoCredito.taj_id is not null" +
                                "                           and(NfAjusteDeb.ntf_dataemissao between {3} and {4})),0) as AjusteDebito1," +
                                "        " +

                                "                           coalesce((select sum(case when (Local.loc_tipocontribuinte = 2 and NfItemIcms.nig_cst not in ('10','30','70')) then coalesce(nfitemicms.nig_valoricms,0) else 0 end)" +
                                "                           from NotaFiscal as NfCred" +
                                "                           left join NotaFiscalItem on(NfCred.ntf_id = notafiscalitem.ntf_id) " +
                                "                           left join NfItemIcms on(NotaFiscalItem.nfi_id = NfItemIcms.nfi_id) " +
                                "                           left join OperacaoDebitoCredito on(OperacaoDebitoCredito.odc_id = NfCred.odc_id)" +
                                "                           left join TabelaAjuste53 on(OperacaoDebitoCredito.taj_id = TabelaAjuste53.taj_id) " +
                                "                           inner join Local on(local.loc_id = notafiscal.loc_id) " +
                                "                           where NfCred.ntf_tipooperacao = 0 and NfCred.loc_id = NotaFiscal.loc_id and NfCred.ntf_status = 1" +
                                "                           and OperacaoDebitoCredito.taj_id is null" +
                                "                           and NfCred.ntf_dataemissao between {5} and {6}),0) as valorCredito2, " +
                                "         " +
                                "                           coalesce((select sum(coalesce(nfitemicms.nig_valoricms, 0))" +
                                "                           from NotaFiscal as NfAjusteCred" +
                                "                           left join NotaFiscalItem on(NfAjusteCred.ntf_id = notafiscalitem.ntf_id) " +
                                "                           left join NfItemIcms on(NotaFiscalItem.nfi_id = NfItemIcms.nfi_id) " +
                                "                           left join OperacaoDebitoCredito on(OperacaoDebitoCredito.odc_id = NfAjusteCred.odc_id)" +
                                "                           left join TabelaAjuste53 on(OperacaoDebitoCredito.taj_id = TabelaAjuste53.taj_id) " +
                                "                           where NfAjusteCred.ntf_tipooperacao = 0 and NfAjusteCred.loc_id = NotaFiscal.loc_id and NfAjusteCred.ntf_status = 1" +
                                "                           and OperacaoDebitoCredito.taj_id is not null" +
                                "                           and NfAjusteCred.ntf_dataemissao between {5} and {6}),0) as AjusteCredito2," +

                                "                           coalesce((select sum(coalesce(nfitemicms.nig_valoricms, 0))" +
                                "                           from NotaFiscal as NfDeb" +
                                "                           left join NotaFiscalItem on(NfDeb.ntf_id = notafiscalitem.ntf_id) " +
                                "                           left join NfItemIcms on(NotaFiscalItem.nfi_id = NfItemIcms.nfi_id) " +
                                "                           left join OperacaoDebitoCredito on(OperacaoDebitoCredito.odc_id = NfDeb.odc_id)" +
                                "                           left join TabelaAjuste53 on(OperacaoDebitoCredito.taj_id = TabelaAjuste53.taj_id)           " +
                                "                           where NfDeb.ntf_tipooperacao = 1 and NfDeb.loc_id = NotaFiscal.loc_id and NfDeb.ntf_status = 1" +
                                "                           and OperacaoDebitoCredito.taj_id is null" +
                                "                           and NfDeb.ntf_dataemissao between {5} and {6}),0) as valorDebito2," +

                                "                           coalesce((select sum(coalesce(nfitemicms.nig_valoricms, 0))" +
                                "                           from NotaFiscal as NfAjusteDeb" +
                                "                           left join NotaFiscalItem on(NfAjusteDeb.ntf_id = notafiscalitem.ntf_id) " +
                                "                           left join NfItemIcms on(NotaFiscalItem.nfi_id = NfItemIcms.nfi_id) " +
                                "                           left join OperacaoDebitoCredito on(OperacaoDebitoCredito.odc_id = NfAjusteDeb.odc_id)" +
                                "                           left join TabelaAjuste53 on(OperacaoDebitoCredito.taj_id = TabelaAjuste53.taj_id)" +
                                "                           where NfAjusteDeb.ntf_tipooperacao = 1 and NfAjusteDeb.loc_id = NotaFiscal.loc_id and NfAjusteDeb.ntf_status = 1" +
                                "                           and OperacaoDebitoCredito.taj_id is not null" +
                                "                           and(NfAjusteDeb.ntf_dataemissao between {5} and {6})),0) as AjusteDebito2" +

                                "                           from NotaFiscal" +
                                "                           where NotaFiscal.loc_id = {0} and notafiscal.ntf_dataemissao between {1} and {2}" +
                                "                           group by NotaFiscal.loc_id";
                // Runs the fortnightly query and keeps its rows, at most one because of the group
                // by on loc_id, for Incluir.
                result = repository.ComandoSql(comandoSql, parametros).ToList();
            }
            // Ten-day run: the month of dataInicial is split into three windows and every figure
            // is computed for each one.
            if (periodo == 3)
            {
                // The windows are fixed at days 1 to 10 and 11 to 20, and the third runs from 21
                // to the month's end. In a 31-day month the last window holds 11 days, and in
                // February 2023 it holds 8 (21 to 28). Days 10, 11, 20 and 21 exist in every
                // month, so these constructors cannot fail for a valid dataInicial.
                DateTime dt1 = new DateTime(anoAtual, mesAtual, 1);
                DateTime dt2 = new DateTime(anoAtual, mesAtual, 10);
                DateTime dt3 = new DateTime(anoAtual, mesAtual, 11);
                DateTime dt4 = new DateTime(anoAtual, mesAtual, 20);
                DateTime dt5 = new DateTime(anoAtual, mesAtual, 21);
                DateTime dt6 = new DateTime(anoAtual, mesAtual, qtdDias);

                // The mapping is dt1 = {3}, dt2 = {4}, dt3 = {5}, dt4 = {6}, dt5 = {7} and dt6 =
                // {8}. The query refers to these positions by number, so the Add order must stay
                // as it is.
                parametros.Add(dt1);
                parametros.Add(dt2);
                parametros.Add(dt3);
                parametros.Add(dt4);
                parametros.Add(dt5);
                parametros.Add(dt6);

                // Produces twelve sums, four per window: suffix 1 uses {3}..{4}, suffix 2 uses
                // {5}..{6} and suffix 3 uses {7}..{8}. As with the other shapes, each correlated
                // subquery is tied to the outer row through loc_id, and the outer filter on
                // {1}..{2} decides whether any row comes back at all. The 'Dezenal' literal is the
                // value Incluir checks before it reads the suffix 2 and 3 columns, which only this
                // query produces.
                var comandoSql = "select NotaFiscal.loc_id, 'Dezenal' as Periodo, " +
                                 "            coalesce((select sum(case when (Local.loc_tipocontribuinte = 2 and NfItemIcms.nig_cst not in ('10','30','70')) then coalesce(nfitemicms.nig_valoricms,0) else 0 end)" +
                                 "            from NotaFiscal as NfCred" +
                                 "            left join NotaFiscalItem on(NfCred.ntf_id = notafiscalitem.ntf_id) " +
                                 "            left join NfItemIcms on(NotaFiscalItem.nfi_id = NfItemIcms.nfi_id) " +
                                 "            left join OperacaoDebitoCredito on (OperacaoDebitoCredito.odc_id = NfCred.odc_id) " +
                                 "            left join TabelaAjuste53 on(OperacaoDebitoCredito.taj_id = TabelaAjuste53.taj_id) " +
                                 "            inner join Local on(local.loc_id = notafiscal.loc_id) " +
                                 "            where NfCred.ntf_tipooperacao = 0 and NfCred.loc_id = NotaFiscal.loc_id and NfCred.ntf_status = 1  and OperacaoDebitoCredito.taj_id is null" +
                                 "            and NfCred.ntf_dataemissao between {3} and {4}),0) as valorCredito1, " +
                                 " " +
                                 "            coalesce((select sum(coalesce(nfitemicms.nig_valoricms,0))" +
                                 "            from NotaFiscal as NfAjusteCred" +
                                 "            left join NotaFiscalItem on(NfAjusteCred.ntf_id = notafiscalitem.ntf_id) " +
                                 "            left join NfItemIcms on(NotaFiscalItem.nfi_id = NfItemIcms.nfi_id) " +
                                 "            left join OperacaoDebitoCredito on (OperacaoDebitoCredito.odc_id = NfAjusteCred.odc_id) " +
                                 "            left join TabelaAjuste53 on(OperacaoDebitoCredito.taj_id = TabelaAjuste53.taj_id) " +
                                 "            where NfAjusteCred.ntf_tipooperacao = 0 and NfAjusteCred.loc_id = NotaFiscal.loc_id and NfAjusteCred.ntf_status = 1 and OperacaoDebitoCredito.taj_id is not null" +
                                 "            and NfAjusteCred.ntf_dataemissao between {3} and {4}),0) as AjusteCredito1," +

                                 "            coalesce((select sum(coalesce(nfitemicms.nig_valoricms,0)) " +
                                 "            from NotaFiscal as NfDeb" +
                                 "            left join NotaFiscalItem on(NfDeb.ntf_id = notafiscalitem.ntf_id) " +
                                 "            left join NfItemIcms on(NotaFiscalItem.nfi_id = NfItemIcms.nfi_id) " +
                                 "            left join OperacaoDebitoCredito on (OperacaoDebitoCredito.odc_id = NfDeb.odc_id) " +
                                 "            left join TabelaAjuste53 on(OperacaoDebitoCredito.taj_id = TabelaAjuste53.taj_id) " +
                                 "            where NfDeb.ntf_tipooperacao = 1 and NfDeb.loc_id = NotaFiscal.loc_id and NfDeb.ntf_status = 1 " +
                                 "            and OperacaoDebitoCredito.taj_id is null" +
                                 "            and NfDeb.ntf_dataemissao between {3} and {4}),0) as valorDebito1," +

                                 "            coalesce((select sum(coalesce(nfitemicms.nig_valoricms,0)) " +
                                 "            from NotaFiscal as NfAjusteDeb" +
                                 "            left join NotaFiscalItem on(NfAjusteDeb.ntf_id = notafiscalitem.ntf_id) " +
                                 "            left join NfItemIcms on(NotaFiscalItem.nfi_id = NfItemIcms.nfi_id) " +
                                 "            left join OperacaoDebitoCredito on (OperacaoDebitoCredito.odc_id = NfAjusteDeb.odc_id) " +
                                 "            left join TabelaAjuste53 on(OperacaoDebitoCredito.taj_id = TabelaAjuste53.taj_id) " +
                                 "            where NfAjusteDeb.ntf_tipooperacao = 1 and NfAjusteDeb.loc_id = NotaFiscal.loc_id and NfAjusteDeb.ntf_status = 1 " +
                                 "            and OperacaoDebitoCredito.taj_id is not null" +
                                 "            and (NfAjusteDeb.ntf_dataemissao between {3} and {4})),0) as AjusteDebito1," +

                                 "           coalesce((select sum(case when (Local.loc_tipocontribuinte = 2 and NfItemIcms.nig_cst not in ('10','30','70')) then coalesce(nfitemicms.nig_valoricms,0) else 0 end)" +
                                 "            from NotaFiscal as NfCred" +
                                 "            left join NotaFiscalItem on(NfCred.ntf_id = notafiscalitem.ntf_id) " +
                                 "            left join NfItemIcms on(NotaFiscalItem.nfi_id = NfItemIcms.nfi_id) " +
                                 "            left join OperacaoDebitoCredito on (OperacaoDebitoCredito.odc_id = NfCred.odc_id) " +
                                 "            left join TabelaAjuste53 on(OperacaoDebitoCredito.taj_id = TabelaAjuste53.taj_id) " +
                                 "            inner join Local on(local.loc_id = notafiscal.loc_id) " +
                                 "            where NfCred.ntf_tipooperacao = 0 and NfCred.loc_id = NotaFiscal.loc_id and NfCred.ntf_status = 1 and OperacaoDebitoCredito.taj_id is null" +
                                 "            and NfCred.ntf_dataemissao between {5} and {6}),0) as valorCredito2, " +
                                 "         " +
                                 "            coalesce((select sum(coalesce(nfitemicms.nig_valoricms,0))" +
                                 "            from NotaFiscal as NfAjusteCred" +
                                 "            left join NotaFiscalItem on(NfAjusteCred.ntf_id = notafiscalitem.ntf_id) " +
                                 "            left join NfItemIcms on(NotaFiscalItem.nfi_id = NfItemIcms.nfi_id) " +
                                 "            left join OperacaoDebitoCredito on (OperacaoDebitoCredito.odc_id = NfAjusteCred.odc_id) " +
                                 "            left join TabelaAjuste53 on(OperacaoDebitoCredito.taj_id = TabelaAjuste53.taj_id) " +
                                 "            where NfAjusteCred.ntf_tipooperacao = 0 and NfAjusteCred.loc_id = NotaFiscal.loc_id and NfAjusteCred.ntf_status = 1 " +
                                 "            and OperacaoDebitoCredito.taj_id is not null" +
                                 "            and NfAjusteCred.ntf_dataemissao between {5} and {6}),0) as AjusteCredito2," +
                                 "    " +
                                 "            coalesce((select sum(coalesce(nfitemicms.nig_valoricms,0)) " +
                                 "            from NotaFiscal as NfDeb" +
                                 "            left join NotaFiscalItem on(NfDeb.ntf_id = notafiscalitem.ntf_id) " +
                                 "            left join NfItemIcms on(NotaFiscalItem.nfi_id = NfItemIcms.nfi_id) " +
                                 "            left join OperacaoDebitoCredito on (OperacaoDebitoCredito.odc_id = NfDeb.odc_id) " +
                                 "            left join TabelaAjuste53 on(OperacaoDebitoCredito.taj_id = TabelaAjuste53.taj_id) " +
                                 "            where NfDeb.ntf_tipooperacao = 1 and NfDeb.loc_id = NotaFiscal.loc_id and NfDeb.ntf_status = 1 " +
                                 "            and OperacaoDebitoCredito.taj_id is null" +
                                 "            and NfDeb.ntf_dataemissao between {5} and {6}),0) as valorDebito2," +

                                 "            coalesce((select sum(coalesce(nfitemicms.nig_valoricms,0)) " +
                                 "            from NotaFiscal as NfAjusteDeb" +
                                 "            left join NotaFiscalItem on(NfAjusteDeb.ntf_id = notafiscalitem.ntf_id) " +
                                 "            left join NfItemIcms on(NotaFiscalItem.nfi_id = NfItemIcms.nfi_id) " +
                                 "            left join OperacaoDebitoCredito on (OperacaoDebitoCredito.odc_id = NfAjusteDeb.odc_id) " +
                                 "            left join TabelaAjuste53 on(OperacaoDebitoCredito.taj_id = TabelaAjuste53.taj_id) " +
                                 "            where NfAjusteDeb.ntf_tipooperacao = 1 and NfAjusteDeb.loc_id = NotaFiscal.loc_id and NfAjusteDeb.ntf_status = 1 " +
                                 "            and OperacaoDebitoCredito.taj_id is not null" +
                                 "            and (NfAjusteDeb.ntf_dataemissao between {5} and {6})),0) as AjusteDebito2," +

                                 "            coalesce((select sum(case when (Local.loc_tipocontribuinte = 2 and NfItemIcms.nig_cst not in ('10','30','70')) then coalesce(nfitemicms.nig_valoricms,0) else 0 end)" +
                                 "            from NotaFiscal as NfCred" +
                                 "            left join NotaFiscalItem on(NfCred.ntf_id = notafiscalitem.ntf_id) " +
                                 "            left join NfItemIcms on(NotaFiscalItem.nfi_id = NfItemIcms.nfi_id) " +
                                 "            left join OperacaoDebitoCredito on (OperacaoDebitoCredito.odc_id = NfCred.odc_id) " +
                                 "            left join TabelaAjuste53 on(OperacaoDebitoCredito.taj_id = TabelaAjuste53.taj_id) " +
                                 "            inner join Local on(local.loc_id = notafiscal.loc_id) " +
                                 "            where NfCred.ntf_tipooperacao = 0 and NfCred.loc_id = NotaFiscal.loc_id and NfCred.ntf_status = 1 and OperacaoDebitoCredito.taj_id is null" +
                                 "            and NfCred.ntf_dataemissao between {7} and {8}),0) as valorCredito3, " +
                                 " " +
                                 "            coalesce((select sum(coalesce(nfitemicms.nig_valoricms,0))" +
                                 "            from NotaFiscal as NfAjusteCred" +
                                 "            left join NotaFiscalItem on(NfAjusteCred.ntf_id = notafiscalitem.ntf_id) " +
                                 "            left join NfItemIcms on(NotaFiscalItem.nfi_id = NfItemIcms.nfi_id) " +
                                 "            left join OperacaoDebitoCredito on (OperacaoDebitoCredito.odc_id = NfAjusteCred.odc_id) " +
                                 "            left join TabelaAjuste53 on(OperacaoDebitoCredito.taj_id = TabelaAjuste53.taj_id) " +
                                 "            where NfAjusteCred.ntf_tipooperacao = 0 and NfAjusteCred.loc_id = NotaFiscal.loc_id and NfAjusteCred.ntf_status = 1 " +
                                 "            and OperacaoDebitoCredito.taj_id is not null" +
                                 "            and NfAjusteCred.ntf_dataemissao between {7} and {8}),0) as AjusteCredito3," +

                                 "            coalesce((select sum(coalesce(nfitemicms.nig_valoricms,0)) " +
                                 "            from NotaFiscal as NfDeb" +
                                 "            left join NotaFiscalItem on(NfDeb.ntf_id = notafiscalitem.ntf_id) " +
                                 "            left join NfItemIcms on(NotaFiscalItem.nfi_id = NfItemIcms.nfi_id) " +
                                 "            left join OperacaoDebitoCredito on (OperacaoDebitoCredito.odc_id = NfDeb.odc_id) " +
                                 "            left join TabelaAjuste53 on(OperacaoDebitoCredito.taj_id = TabelaAjuste53.taj_id) " +
                                 "            where NfDeb.ntf_tipooperacao = 1 and NfDeb.loc_id = NotaFiscal.loc_id and NfDeb.ntf_status = 1 " +
                                 "            and OperacaoDebitoCredito.taj_id is null" +
                                 "            and NfDeb.ntf_dataemissao between {7} and {8}),0) as valorDebito3," +

                                 "            coalesce((select sum(coalesce(nfitemicms.nig_valoricms,0)) " +
                                 "            from NotaFiscal as NfAjusteDeb" +
                                 "            left join NotaFiscalItem on(NfAjusteDeb.ntf_id = notafiscalitem.ntf_id) " +
                                 "            left join NfItemIcms on(NotaFiscalItem.nfi_id = NfItemIcms.nfi_id) " +
                                 "            left join OperacaoDebitoCredito on (OperacaoDebitoCredito.odc_id = NfAjusteDeb.odc_id) " +
                                 "            left join TabelaAjuste53 on(OperacaoDebitoCredito.taj_id = TabelaAjuste53.taj_id) " +
                                 "            where NfAjusteDeb.ntf_tipooperacao = 1 and NfAjusteDeb.loc_id = NotaFiscal.loc_id and NfAjusteDeb.ntf_status = 1 " +
                                 "            and OperacaoDebitoCredito.taj_id is not null" +
                                 "            and (NfAjusteDeb.ntf_dataemissao between {7} and {8})),0) as AjusteDebito3" +
                                 "            from NotaFiscal" +
                                 "            where NotaFiscal.loc_id = {0} and notafiscal.ntf_dataemissao between {1} and {2}" +
                                 "            group by NotaFiscal.loc_id";
                // Runs the ten-day query and keeps its rows for Incluir.
                result = repository.ComandoSql(comandoSql, parametros).ToList();
            }
            // Passes the caller's original range, not the window dates, so Incluir's deletion step
            // is bounded by dataInicial..dataFinal while the records it inserts carry the window
            // boundaries.
            return this.Incluir(codigoLocal, dataInicial, dataFinal, result);
        }

        /// <summary>
        /// Replaces stored assessment records for a branch: it first deletes those inside the
        /// range, then turns each returned row into one, two or three ApuracaoIcms entities
        /// depending on the row's periodo text. Because retornoIcms is dynamic, every member access
        /// such as item.periodo or item.valorDebito2 is resolved at run time. A row that lacks a
        /// member read in the matching branch throws at that point rather than at compile time. The
        /// method is public and can be called with rows other than those BuscarIcms builds.
        /// </summary>
        public List<ApuracaoIcms> Incluir(long codigoLocal, DateTime dataInicial, DateTime dataFinal, dynamic retornoIcms)
        {
            // Has its own context, separate from the one BuscarIcms used, and is used both for the
            // deletions and for the inserts.
            ApuracaoIcmsRepository repository = new ApuracaoIcmsRepository(new MelbeTroContext());
            // A single variable is reused for every record built below; each record is inserted
            // and added to result before the variable is overwritten.
            ApuracaoIcms apuracaoIcms = null;

            // A stored record of this branch is removed only when its whole
            // period lies inside dataInicial..dataFinal. Records that
            // straddle a range edge are kept. The list is materialised first so that deleting does
            // not disturb the query being enumerated.
            foreach (var item in repository.Consultar(a => a.loc_id == codigoLocal && a.icm_datainicioapuracao >= dataInicial && a.icm_datafinalapuracao <= dataFinal).ToList())
            {
                // Deletes one stored record of this branch whose start and end both fall inside
                // the range. Given 1 Mar to 31 Mar, a record for 16 Mar to 31 Mar is removed,
                // while one for 25 Feb to 5 Mar is kept.
                repository.Deletar(item);
                // Commits after each single deletion, so deletions already made stay saved even if
                // a later deletion or insert throws.
                repository.Commit();
            }

            // Collects the inserted entities in the order they are built, which is the list
            // returned to the caller.
            var result = new List<ApuracaoIcms>();
            // BuscarIcms passes at most one row because its queries group by loc_id on a single
            // branch. The loop still handles any number of rows and commits once per row.
            foreach (var item in retornoIcms)
            {
                // The comparison is an exact, case-sensitive string match against the Periodo
                // literal from the SQL. Any other text matches no branch, and that row produces
                // nothing.
                if (item.periodo == "Mensal")
                {
                    // Stores one record for the whole range. Arguments go in this order: branch,
                    // start, end, regular debit, debit adjustment, two zeros, regular credit,
                    // credit adjustment, then eight more zeros. Each value read from the row is
                    // converted to decimal? before it is passed on.
                    apuracaoIcms = new ApuracaoIcms(codigoLocal, dataInicial, dataFinal, (decimal?)item.valorDebito1, (decimal?)item.AjusteDebito1, 0m, 0m, (decimal?)item.valorCredito1, (decimal?)item.AjusteCredito1, 0m, 0m, 0m, 0m, 0m, 0m, 0m, 0m);
                    // Only stages the insert; it is saved by the Commit at the end of this loop
                    // iteration.
                    repository.Inserir(apuracaoIcms);
                    result.Add(apuracaoIcms);
                }
                // Stores two records, one per half of the month. The suffix 1 columns go to the
                // first and the suffix 2 columns to the second.
                if (item.periodo == "Quinzenal")
                {
                    // Rebuilds the same boundaries that BuscarIcms used for periodo 2, again from
                    // dataInicial's month. If one method changes its split day and the other does
                    // not, the stored dates stop matching the sums they hold.
                    int mesAtual = dataInicial.Month;
                    int anoAtual = dataInicial.Year; 
                    int qtdDias = DateTime.DaysInMonth(dataInicial.Year, dataInicial.Month);
                    DateTime dt1 = new DateTime(anoAtual, mesAtual, 1);
                    DateTime dt2 = new DateTime(anoAtual, mesAtual, 15);
                    DateTime dt3 = new DateTime(anoAtual, mesAtual, 16);
                    DateTime dt4 = new DateTime(anoAtual, mesAtual, qtdDias);

                    // First half, days 1 to 15, built from the suffix 1 sums that the query
                    // computed over {3}..{4}.
                    apuracaoIcms = new ApuracaoIcms(codigoLocal, dt1, dt2, (decimal?)item.valorDebito1, (decimal?)item.AjusteDebito1, 0m, 0m, (decimal?)item.valorCredito1, (decimal?)item.AjusteCredito1, 0m, 0m, 0m, 0m, 0m, 0m, 0m, 0m);
                    repository.Inserir(apuracaoIcms);
                    result.Add(apuracaoIcms);

                    // Second half, day 16 to the last day of the month, built from the suffix 2
                    // sums computed over {5}..{6}.
                    apuracaoIcms = new ApuracaoIcms(codigoLocal, dt3, dt4, (decimal?)item.valorDebito2, (decimal?)item.AjusteDebito2, 0m, 0m, (decimal?)item.valorCredito2, (decimal?)item.AjusteCredito2, 0m, 0m, 0m, 0m, 0m, 0m, 0m, 0m);
                    repository.Inserir(apuracaoIcms);
                    result.Add(apuracaoIcms);
                }
                // Stores three records, one per ten-day window, using the suffix 1, 2 and 3
                // columns in turn.
                if(item.periodo == "Dezenal")
                {
                    // Rebuilds the day 1, 10, 11, 20, 21 and last-day boundaries used by
                    // BuscarIcms for periodo 3, so the stored dates line up with the windows the
                    // sums were computed over.
                    int mesAtual = dataInicial.Month;
                    int anoAtual = dataInicial.Year;
                    int qtdDias = DateTime.DaysInMonth(dataInicial.Year, dataInicial.Month);

                    DateTime dt1 = new DateTime(anoAtual, mesAtual, 1);
                    DateTime dt2 = new DateTime(anoAtual, mesAtual, 10);
                    DateTime dt3 = new DateTime(anoAtual, mesAtual, 11);
                    DateTime dt4 = new DateTime(anoAtual, mesAtual, 20);
                    DateTime dt5 = new DateTime(anoAtual, mesAtual, 21);
                    DateTime dt6 = new DateTime(anoAtual, mesAtual, qtdDias);

                    // Window 1 to 10, from the suffix 1 sums computed over {3}..{4}.
                    apuracaoIcms = new ApuracaoIcms(codigoLocal, dt1, dt2, (decimal?)item.valorDebito1, (decimal?)item.AjusteDebito1, 0m, 0m, (decimal?)item.valorCredito1, (decimal?)item.AjusteCredito1, 0m, 0m, 0m, 0m, 0m, 0m, 0m, 0m);
                    repository.Inserir(apuracaoIcms);
                    result.Add(apuracaoIcms);
                    // Window 11 to 20, from the suffix 2 sums computed over {5}..{6}.
                    apuracaoIcms = new ApuracaoIcms(codigoLocal, dt3, dt4, (decimal?)item.valorDebito2, (decimal?)item.AjusteDebito2, 0m, 0m, (decimal?)item.valorCredito2, (decimal?)item.AjusteCredito2, 0m, 0m, 0m, 0m, 0m, 0m, 0m, 0m);
                    repository.Inserir(apuracaoIcms);
                    result.Add(apuracaoIcms);
                    // Window 21 to month end, from the suffix 3 sums computed over {7}..{8}. For a
                    // 30-day month this covers days 21 to 30.
                    apuracaoIcms = new ApuracaoIcms(codigoLocal, dt5, dt6, (decimal?)item.valorDebito3, (decimal?)item.AjusteDebito3, 0m, 0m, (decimal?)item.valorCredito3, (decimal?)item.AjusteCredito3, 0m, 0m, 0m, 0m, 0m, 0m, 0m, 0m);
                    repository.Inserir(apuracaoIcms);
                    result.Add(apuracaoIcms);
                }
                // Saves every record staged for this row at once. When the periodo text matched no
                // branch, nothing is staged and the commit has nothing to write.
                repository.Commit();
            }
            // Returns the entities inserted in this call: one for Mensal, two for Quinzenal, three
            // for Dezenal, or none if nothing matched. An empty list can still mean records were
            // deleted above.
            return result;
        }
        /// <summary>
        /// Returns difal totals for one branch over dataInicial..dataFinal, split by state, reading
        /// data only and storing nothing. Only invoices with ntf_status 1 whose items have a
        /// NfItemDifal row are counted.
        /// </summary>
        public List<ApuracaoDifalDTO> BuscarDifal(long codigoLocal, DateTime dataInicial, DateTime dataFinal)
        {
            // Repository over ApuracaoIcms's sibling DTO; the SQL aliases loc_id, dif_uf and
            // dif_valorDifal are what fill each ApuracaoDifalDTO row.
            RepositoryBase<ApuracaoDifalDTO> repository = new RepositoryBase<ApuracaoDifalDTO>(new MelbeTroContext());

            // Positions match the placeholders in the query: {0} is the branch, {1} is dataInicial
            // and {2} is dataFinal. Both halves of the union reuse all three.
            List<object> parametros = new List<object>();
            parametros.Add(codigoLocal);
            parametros.Add(dataInicial);
            parametros.Add(dataFinal);

            // Overwritten by the query result below; the empty list only matters if that
            // assignment is never reached.
            var result = new List<ApuracaoDifalDTO>();
            // The first part sums nid_valoricmufdestino per destination state taken from
            // ntf_ufdest. The second sums nid_valoricmuforigem under the branch's own state taken
            // from Local. The inner join on NfItemDifal drops invoices whose items have no difal
            // row, which also drops invoices with no item at all despite the left join before it.
            // UNION discards rows equal in all three columns, so a destination row and an origin
            // row with the same state and the same total come back as one row. With different
            // totals, the same state appears twice.
            var comandoSql = "(select NotaFiscal.loc_id, NotaFiscal.ntf_ufdest as dif_uf, sum(NfItemDifal.nid_valoricmufdestino) as dif_valorDifal" +
                            "                            from NotaFiscal" +
                            "                            left join NotaFiscalItem on(NotaFiscal.ntf_id = notafiscalitem.ntf_id)" +
                            "                            inner join NfItemDifal on(NotaFiscalItem.nfi_id = NfItemDifal.nfi_id)" +
                            "                            where NotaFiscal.loc_id = {0} and notafiscal.ntf_dataemissao between {1} and {2}" +
                            "                            and notafiscal.ntf_status = 1" +
                            "                            group by NotaFiscal.loc_id, NotaFiscal.ntf_ufdest)" +
                            "                            union" +
                            "                            (select NotaFiscal.loc_id, Local.loc_inscricaoestadual_UfEstado as dif_uf, sum(nfItemDifal.nid_valoricmuforigem) as dif_valorDifal" +
                            "                            from NotaFiscal" +
                            "                            left join Local on(NotaFiscal.loc_id = Local.loc_id)" +
                            "                            left join NotaFiscalItem on(NotaFiscal.ntf_id = notafiscalitem.ntf_id)" +
                            "                            inner join NfItemDifal on(NotaFiscalItem.nfi_id = NfItemDifal.nfi_id)" +
                            "                            where NotaFiscal.loc_id = {0} and notafiscal.ntf_dataemissao between {1} and {2}" +
                            "                            and notafiscal.ntf_status = 1" +
                            "                            group by NotaFiscal.loc_id, Local.loc_inscricaoestadual_UfEstado)";
            // ToList runs the union query immediately and returns its rows in whatever order the
            // database produces, since no order by is given.
            result = repository.ComandoSql(comandoSql, parametros).ToList();
            return result;
        }
    }
}
