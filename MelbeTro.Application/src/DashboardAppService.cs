/*
 * Builds dashboard figures by assembling raw PostgreSQL text and running it through a
 * RepositoryBase typed to the DTO each method returns. Every public method follows one path. It
 * makes a repository on a new MelbeTroContext, puts the company id and, where used, the start and
 * end dates into a positional parameter list, joins fixed SQL with optional date and id clauses,
 * and then calls ComandoSql. Id lists for locations, brands, groups, subgroups and account types
 * pass through FiltrarIds and are written straight into IN clauses. Sales and purchase queries
 * union a movement branch with a return branch and subtract them. Stock queries value per-location
 * quantities, and financial queries split current-account movements by direction.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.Dashboard;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;

namespace MelbeTro.Application
{
    /// <summary>
    /// Each public method builds its own repository, parameter list and SQL string as locals, so
    /// calls do not depend on each other and can run in any order. FiltrarIds is the one helper,
    /// and it is static, so it touches no instance state.
    /// </summary>
    public class DashboardAppService : IDashboardAppService
    {

        private MelbeTroContext _contexto;

        /// <summary>
        /// When no context is passed, a new MelbeTroContext is created. Each query method below
        /// builds its own repository on a fresh context of its own.
        /// </summary>
        public DashboardAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto == null ? new MelbeTroContext() : contexto;
        }

        /// <summary>
        /// Turns a comma-separated id list into a list the SQL can take as-is, keeping only items
        /// that parse as a 64-bit integer. For example "3, 7,x,12" gives "3,7,12". An empty string
        /// or a list with no valid number gives "NULL", so "in (NULL)" matches no rows instead of
        /// leaving the SQL unparsable.
        /// </summary>
        private static string FiltrarIds(string lista)
        {
            // Collects the cleaned numbers in the order they appear, so the IN list keeps the
            // caller's order. Order has no effect on which rows an IN clause matches.
            List<string> ids = new List<string>();

            // Split keeps empty pieces, so "1,,2" or a trailing comma yields empty items that fail
            // TryParse and drop out. Every caller checks its list for null before calling, so
            // lista is not null when it reaches this loop.
            foreach (string item in lista.Split(','))
            {
                long valor;
                // Invariant culture and NumberStyles.Integer allow only an optional sign and
                // surrounding whitespace. Values past the range of long fail TryParse and are
                // dropped rather than overflowing.
                if (long.TryParse(item.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out valor))
                {
                    // The number is written back from the parsed value, not copied from the input,
                    // so only digits and a sign reach the SQL text. Duplicates are kept; IN
                    // ignores them.
                    ids.Add(valor.ToString(CultureInfo.InvariantCulture));
                }
            }

            // "NULL" here is SQL text, not a C# null. It keeps the IN clause valid and makes the
            // filter exclude every row.
            return ids.Count > 0 ? string.Join(",", ids) : "NULL";
        }

        #region DASHBOARD VENDA

        #region VENDA TOTAIS

        /// <summary>
        /// Net sales per calendar day for one company: sale items minus sales-return items. The
        /// bounds compare against the raw inclusion timestamp, not its date. A dataFinal at
        /// midnight therefore leaves out the rest of that day. Both dates are required here, unlike
        /// the other sales methods.
        /// </summary>
        public IQueryable<VendaLiquidaDiariaDTO> ListarVendaLiquidaDiaria(int codigoEmpresa, string locais, DateTime dataInicial, DateTime dataFinal)
        {
            // The repository is built on a context created for this call alone. Its type parameter
            // is the DTO the caller receives, one row per day.
            var autenticacaoData = new RepositoryBase<VendaLiquidaDiariaDTO>(new MelbeTroContext());

            // {0}, {1} and {2} in the SQL are positional indexes into this list. Adding a
            // parameter before these three would shift every placeholder.
            List<object> parametrosSql = new List<object>();


            parametrosSql.Add(codigoEmpresa);
            // The bounds keep their time of day, and both branches compare them against the full
            // inclusion timestamp. For example, a dataInicial at 14:00 leaves out notes included
            // at 09:00 that same day, even though they share the day.
            parametrosSql.Add(dataInicial);
            // Both branches also carry emp_id, loc_id, the person name and the two quantities. The
            // outer select reads only data_inclusao and the two value columns, so those extra
            // columns do not change the daily totals.
            parametrosSql.Add(dataFinal);

            // The outer SUM subtracts returns from sales per day. Each union branch fills only its
            // own column and writes 0 in the other, so each row counts once on one side. The
            // ::TIMESTAMP::DATE cast drops the time, so several notes on one day fall into one
            // group.
            string queryComando = @" SELECT vendas.data_inclusao::TIMESTAMP::DATE as data,
  coalesce(sum(vendas.vlr_total_venda) - sum(vendas.vlr_total_devvenda),0) AS total
 FROM ( SELECT emp.emp_id,
          ntf.loc_id,
          ntf.ntf_datainclusao AS data_inclusao,
          upper(btrim(COALESCE(pes.pes_nome, 'SEM INFORMAÇÃO'::character varying)::text)) AS pes_nome,
          COALESCE(nfi.nfi_qtde, 0::numeric) AS qtde_venda,
              CASE
                  WHEN nfi.nfi_compoevalornota = true THEN COALESCE(nfi.nfi_valorunitario, 0::numeric) * COALESCE(nfi.nfi_qtde, 0::numeric) + COALESCE(nfi.nfi_valorfrete, 0::numeric) + COALESCE(nfi.nfi_valorseguro, 0::numeric) + COALESCE(nfi.nfi_valoroutros, 0::numeric) + COALESCE(nig.nig_valoricmsst, 0::numeric) + COALESCE(npi.npi_valoripi, 0::numeric) - COALESCE(nfi.nfi_valordesconto, 0::numeric)
                  ELSE 0::numeric
              END AS vlr_total_venda,
          0 AS qtde_devvenda,
          0 AS vlr_total_devvenda
         FROM notafiscalitem nfi
           JOIN notafiscal ntf ON nfi.ntf_id = ntf.ntf_id
           JOIN local loc ON ntf.loc_id = loc.loc_id
           JOIN empresa emp ON loc.emp_id = emp.emp_id
           JOIN produto pro ON nfi.pro_id = pro.pro_id
           LEFT JOIN nfitemicms nig ON nfi.nfi_id = nig.nfi_id
           LEFT JOIN nfitemipi npi ON nfi.nfi_id = npi.nfi_id
           LEFT JOIN pessoa pes ON ntf.pes_id = pes.pes_id
        WHERE ntf.ntf_status = 1
			and ntf.ntf_tipooperacao = 1 AND ntf.ntf_ambiente = 1
			and ntf.ntf_tiponota = 0
			and ntf.ntf_datainclusao >= {1}
			and ntf.ntf_datainclusao <= {2}
			and emp.emp_id = {0}";

            // A null locais means all locations. A non-null string that holds no valid id becomes
            // "in (NULL)" and returns nothing.
            if (locais != null)
            {
                // This clause lands at the end of the first branch's WHERE, before the UNION ALL
                // text is appended. The return branch begins with its own FROM and WHERE, so this
                // filter does not reach it.
                queryComando += " and ntf.loc_id in (" + FiltrarIds(locais) + ")";
            }

            // This second branch reads return notes (tipooperacao 0, tiponota 4). It must keep the
            // same column order as the first branch, because UNION ALL matches columns by
            // position, not by name.
            queryComando += @"
       UNION ALL
       SELECT emp.emp_id,
          ntf.loc_id,
          ntf.ntf_datainclusao AS data_inclusao,
          upper(btrim(COALESCE(pes.pes_nome, 'SEM INFORMAÇÃO'::character varying)::text)) AS pes_nome,
          0 AS qtde_venda,
          0 AS vlr_total_venda,
          COALESCE(nfi.nfi_qtde, 0::numeric) AS qtde_devvenda,
              CASE
                  WHEN nfi.nfi_compoevalornota = true THEN COALESCE(nfi.nfi_valorunitario, 0::numeric) * COALESCE(nfi.nfi_qtde, 0::numeric) + COALESCE(nfi.nfi_valorfrete, 0::numeric) + COALESCE(nfi.nfi_valorseguro, 0::numeric) + COALESCE(nfi.nfi_valoroutros, 0::numeric) + COALESCE(nig.nig_valoricmsst, 0::numeric) + COALESCE(npi.npi_valoripi, 0::numeric) - COALESCE(nfi.nfi_valordesconto, 0::numeric)
                  ELSE 0::numeric
              END AS vlr_total_devvenda
         FROM notafiscalitem nfi
           JOIN notafiscal ntf ON nfi.ntf_id = ntf.ntf_id
           JOIN local loc ON ntf.loc_id = loc.loc_id
           JOIN empresa emp ON loc.emp_id = emp.emp_id
           JOIN produto pro ON nfi.pro_id = pro.pro_id
           LEFT JOIN nfitemicms nig ON nfi.nfi_id = nig.nfi_id
           LEFT JOIN nfitemipi npi ON nfi.nfi_id = npi.nfi_id
           LEFT JOIN pessoa pes ON ntf.pes_id = pes.pes_id
        WHERE ntf.ntf_status = 1 AND ntf.ntf_tipooperacao = 0 AND ntf.ntf_ambiente = 1 AND ntf.ntf_tiponota = 4
	        and ntf.ntf_datainclusao >= {1}
			and ntf.ntf_datainclusao <= {2}
			and emp.emp_id = {0}";

            // The location filter is appended to each branch on its own. Both branches need it, or
            // returns from other locations would be subtracted.
            if (locais != null)
            {
                // FiltrarIds runs again on the same string and gives the same list, so sales and
                // returns are limited to exactly the same locations.
                queryComando += " and ntf.loc_id in (" + FiltrarIds(locais) + ")";
            }

            // GROUP BY 1 and ORDER BY 1 refer to the first select column, the day. Days with no
            // notes produce no row at all, not a zero row.
            queryComando += " ) as vendas GROUP BY 1 ORDER BY 1 ASC";

            // The SQL still holds the {0}, {1} and {2} markers, which are matched to the three
            // list values inside ComandoSql. For example, sales of 640 and returns of 90 on one
            // day give one row for that day with total 550.
            return autenticacaoData.ComandoSql(queryComando, parametrosSql);
        }

        /// <summary>
        /// Totals of sales, sales returns and net sales over the period. With no GROUP BY it always
        /// returns exactly one row. COALESCE turns an empty period into zeros instead of nulls.
        /// </summary>
        public IQueryable<TotalizadoresVendaDTO> ListarTotalizadoresVenda(int codigoEmpresa, string locais, DateTime? dataInicial, DateTime? dataFinal)
        {
            // The setup matches the daily query: a repository on its own context, typed to the DTO
            // that receives the single result row.
            var autenticacaoData = new RepositoryBase<TotalizadoresVendaDTO>(new MelbeTroContext());

            List<object> parametrosSql = new List<object>();

            // The list starts with the company, the start date and the end date, in that order,
            // even when a date is null. This keeps {1} and {2} pointing at the right values.
            parametrosSql.Add(codigoEmpresa);
            // A null date still fills its slot. The clause that would read it is simply not
            // appended, so the null value is passed along but never referenced by the SQL.
            parametrosSql.Add(dataInicial);
            parametrosSql.Add(dataFinal);

            // Value of one item line, used in every sales and purchase query. It is unit price ×
            // quantity + freight + insurance + other + ICMS-ST + IPI − discount, with each missing
            // part read as 0. Example: 10 × 3 + 5 + 0 + 0 + 2 + 1 − 4 = 34. Items whose
            // compoevalornota flag is not true count as 0 in value.
            string queryComando = @"select
	                        coalesce(sum(vendas.vlr_total_venda),0) as vlr_total_venda,
	                        coalesce(sum(vendas.vlr_total_devvenda),0) as vlr_total_devvenda,
	                        coalesce(sum(vendas.vlr_total_venda) - sum(vendas.vlr_total_devvenda),0) as vlr_vendaliquida
                        from
	                        (
	                        select
		                        case
			                        when nfi.nfi_compoevalornota = true then coalesce(nfi.nfi_valorunitario, 0::numeric) * coalesce(nfi.nfi_qtde, 0::numeric) + coalesce(nfi.nfi_valorfrete, 0::numeric) + coalesce(nfi.nfi_valorseguro, 0::numeric) + coalesce(nfi.nfi_valoroutros, 0::numeric) + coalesce(nig.nig_valoricmsst, 0::numeric) + coalesce(npi.npi_valoripi, 0::numeric) - coalesce(nfi.nfi_valordesconto, 0::numeric)
			                        else 0::numeric
		                        end as vlr_total_venda,
		                        0 as vlr_total_devvenda
	                        from
		                        notafiscalitem nfi
	                        join notafiscal ntf on nfi.ntf_id = ntf.ntf_id
	                        join local loc on ntf.loc_id = loc.loc_id
	                        join empresa emp on loc.emp_id = emp.emp_id
	                        join produto pro on	nfi.pro_id = pro.pro_id
	                        left join nfitemicms nig on	nfi.nfi_id = nig.nfi_id
	                        left join nfitemipi npi on nfi.nfi_id = npi.nfi_id
	                        where ntf.ntf_status = 1
		                        and ntf.ntf_tipooperacao = 1 AND ntf.ntf_ambiente = 1
		                        and ntf.ntf_tiponota = 0
		                        and emp.emp_id = {0}";

            // Each date bound is applied only when given, so a null date leaves that side of the
            // period open. Both sides are cast to date, so the whole end day is included.
            if (dataInicial != null)
            {
                // Casting both sides to date compares whole days. A dataInicial at 18:00 therefore
                // still admits notes included earlier that same day.
                queryComando += " and cast(ntf.ntf_datainclusao as date) >= cast({1} as date)";
            }

            // Without this clause the period has no upper end. The return branch tests dataFinal
            // separately, so both sides stay open or closed together.
            if (dataFinal != null)
            {
                queryComando += " and cast(ntf.ntf_datainclusao as date) <= cast({2} as date)";
            }

            if (locais != null)
            {
                // This clause applies to the sales branch only. A listed location id that belongs
                // to another company matches nothing, because emp.emp_id = {0} must also hold.
                queryComando += " and ntf.loc_id in (" + FiltrarIds(locais) + ")";
            }

            // In the return branch vlr_total_venda is the literal 0 and comes first, matching the
            // sales branch's order. A UNION takes its column names from its first branch, so the
            // outer sums read the names given above.
            queryComando += @"
                union all
	            select
		            0 as vlr_total_venda,
		            case
			            when nfi.nfi_compoevalornota = true then coalesce(nfi.nfi_valorunitario, 0::numeric) * coalesce(nfi.nfi_qtde, 0::numeric) + coalesce(nfi.nfi_valorfrete, 0::numeric) + coalesce(nfi.nfi_valorseguro, 0::numeric) + coalesce(nfi.nfi_valoroutros, 0::numeric) + coalesce(nig.nig_valoricmsst, 0::numeric) + coalesce(npi.npi_valoripi, 0::numeric) - coalesce(nfi.nfi_valordesconto, 0::numeric)
			            else 0::numeric
		            end as vlr_total_devvenda
	            from
		            notafiscalitem nfi
	            join notafiscal ntf on nfi.ntf_id = ntf.ntf_id
	            join local loc on ntf.loc_id = loc.loc_id
	            join empresa emp on	loc.emp_id = emp.emp_id
	            join produto pro on	nfi.pro_id = pro.pro_id
	            left join nfitemicms nig on	nfi.nfi_id = nig.nfi_id
	            left join nfitemipi npi on nfi.nfi_id = npi.nfi_id
	            where ntf.ntf_status = 1
		            and ntf.ntf_tipooperacao = 0 AND ntf.ntf_ambiente = 1
		            and ntf.ntf_tiponota = 4
		            and emp.emp_id = {0}";

            // The date placeholders in this branch still use positions {1} and {2}. Those
            // positions are set by the three values added at the start, not by the values appended
            // here.
            if (dataInicial != null)
            {
                parametrosSql.Add(dataInicial);
                // This bound is the same as in the sales branch, so returns are counted over the
                // same days as the sales they are netted against.
                queryComando += " and cast(ntf.ntf_datainclusao as date) >= cast({1} as date)";
            }

            if (dataFinal != null)
            {
                parametrosSql.Add(dataFinal);
                queryComando += " and cast(ntf.ntf_datainclusao as date) <= cast({2} as date)";
            }

            if (locais != null)
            {
                // This uses the same cleaned list as the sales branch, so the returns subtracted
                // come from the same locations as the sales.
                queryComando += " and ntf.loc_id in (" + FiltrarIds(locais) + ")";
            }

            // The outer select sums both branches together. A period with notes of only one kind
            // still yields 0, not null, in the other column.
            queryComando += ") as vendas";

            // The result row carries sales, returns and net. For example, sales of 500 and returns
            // of 120 give 500, 120 and 380. A period with returns only gives 0, 120 and −120,
            // because the sales column then sums to 0, not null.
            return autenticacaoData.ComandoSql(queryComando, parametrosSql);
        }

        /// <summary>
        /// Net sales split by person type of the note's recipient. pes_fisicajuridica 1 maps to
        /// "FÍSICA", 2 to "JURÍDICA", and anything else, including a note with no person, to "SEM
        /// INFORMAÇÃO".
        /// </summary>
        public IQueryable<PessoaFisicaJuridicaDTO> ListarPessoaFisicaJuridica(int codigoEmpresa, string locais, DateTime? dataInicial, DateTime? dataFinal)
        {
            var autenticacaoData = new RepositoryBase<PessoaFisicaJuridicaDTO>(new MelbeTroContext());

            List<object> parametrosSql = new List<object>();

            parametrosSql.Add(codigoEmpresa);
            parametrosSql.Add(dataInicial);
            parametrosSql.Add(dataFinal);

            // The label CASE in both branches must produce identical text. A return is only
            // subtracted from the sale in the same group when the two strings match exactly.
            string queryComando = @"SELECT
                          vendas.fisica_juridica as fisica_juridica,
	                      coalesce(sum(vendas.vlr_total_venda) - sum(vendas.vlr_total_devvenda),0) as total
                        FROM
                          (SELECT 
                              CASE pes.pes_fisicajuridica
                                      WHEN 1 THEN 'FÍSICA'::text
                                      WHEN 2 THEN 'JURÍDICA'::text
                                      ELSE 'SEM INFORMAÇÃO'::text
                                  END AS fisica_juridica,
                              CASE
                                  WHEN nfi.nfi_compoevalornota = true THEN COALESCE(nfi.nfi_valorunitario, 0::numeric) * COALESCE(nfi.nfi_qtde, 0::numeric) + COALESCE(nfi.nfi_valorfrete, 0::numeric) + COALESCE(nfi.nfi_valorseguro, 0::numeric) + COALESCE(nfi.nfi_valoroutros, 0::numeric) + COALESCE(nig.nig_valoricmsst, 0::numeric) + COALESCE(npi.npi_valoripi, 0::numeric) - COALESCE(nfi.nfi_valordesconto, 0::numeric)
                                  ELSE 0::numeric
                              END AS vlr_total_venda,
                              0 AS vlr_total_devvenda
                             FROM notafiscalitem nfi
                               JOIN notafiscal ntf ON nfi.ntf_id = ntf.ntf_id
                               JOIN local loc ON ntf.loc_id = loc.loc_id
                               JOIN empresa emp ON loc.emp_id = emp.emp_id
                               JOIN produto pro ON nfi.pro_id = pro.pro_id
                               LEFT JOIN nfitemicms nig ON nfi.nfi_id = nig.nfi_id
                               LEFT JOIN nfitemipi npi ON nfi.nfi_id = npi.nfi_id
                               LEFT JOIN pessoa pes ON ntf.pes_id = pes.pes_id
                            WHERE ntf.ntf_status = 1 AND ntf.ntf_tipooperacao = 1 AND ntf.ntf_ambiente = 1 AND ntf.ntf_tiponota = 0
		                    and emp.emp_id = {0}";

            if (dataInicial != null)
            {
                // This is the start bound of the sales branch. The same clause is repeated word
                // for word in the return branch. If the two differ, returns are netted from days
                // whose sales are not counted.
                queryComando += " and cast(ntf.ntf_datainclusao as date) >= cast({1} as date)";
            }

            // This is the end bound of the sales branch. With dataFinal null, the sales side runs
            // up to the newest matching note.
            if (dataFinal != null)
            {
                queryComando += " and cast(ntf.ntf_datainclusao as date) <= cast({2} as date)";
            }

            if (locais != null)
            {
                // The location tested is that of the note. The person type comes from the note's
                // recipient, joined through ntf.pes_id, so one location can feed several label
                // rows.
                queryComando += " and ntf.loc_id in (" + FiltrarIds(locais) + ")";
            }

            // The return branch also LEFT JOINs pessoa. A return with no person therefore gets SEM
            // INFORMAÇÃO and is netted against sales to unidentified recipients rather than
            // dropped.
            queryComando += @"
            UNION ALL
            SELECT 
              CASE pes.pes_fisicajuridica
                      WHEN 1 THEN 'FÍSICA'::text
                      WHEN 2 THEN 'JURÍDICA'::text
                      ELSE 'SEM INFORMAÇÃO'::text
                  END AS fisica_juridica,
              0 AS vlr_total_venda,
              CASE
                  WHEN nfi.nfi_compoevalornota = true THEN COALESCE(nfi.nfi_valorunitario, 0::numeric) * COALESCE(nfi.nfi_qtde, 0::numeric) + COALESCE(nfi.nfi_valorfrete, 0::numeric) + COALESCE(nfi.nfi_valorseguro, 0::numeric) + COALESCE(nfi.nfi_valoroutros, 0::numeric) + COALESCE(nig.nig_valoricmsst, 0::numeric) + COALESCE(npi.npi_valoripi, 0::numeric) - COALESCE(nfi.nfi_valordesconto, 0::numeric)
                  ELSE 0::numeric
              END AS vlr_total_devvenda
             FROM notafiscalitem nfi
               JOIN notafiscal ntf ON nfi.ntf_id = ntf.ntf_id
               JOIN local loc ON ntf.loc_id = loc.loc_id
               JOIN empresa emp ON loc.emp_id = emp.emp_id
               JOIN produto pro ON nfi.pro_id = pro.pro_id
               LEFT JOIN nfitemicms nig ON nfi.nfi_id = nig.nfi_id
               LEFT JOIN nfitemipi npi ON nfi.nfi_id = npi.nfi_id
               LEFT JOIN pessoa pes ON ntf.pes_id = pes.pes_id
            WHERE ntf.ntf_status = 1 AND ntf.ntf_tipooperacao = 0 AND ntf.ntf_ambiente = 1 AND ntf.ntf_tiponota = 4
		    and emp.emp_id = {0}";

            if (dataInicial != null)
            {
                queryComando += " and cast(ntf.ntf_datainclusao as date) >= cast({1} as date)";
            }

            if (dataFinal != null)
            {
                queryComando += " and cast(ntf.ntf_datainclusao as date) <= cast({2} as date)";
            }

            if (locais != null)
            {
                queryComando += " and ntf.loc_id in (" + FiltrarIds(locais) + ")";
            }

            // Groups by the label text only, with no ORDER BY, so row order is up to the database.
            queryComando += ") AS vendas GROUP BY 1";

            // For example, FÍSICA sales of 800 with returns of 50, plus 30 of sales with no
            // person, give FÍSICA 750 and SEM INFORMAÇÃO 30. A label that has returns but no sales
            // gets a negative total.
            return autenticacaoData.ComandoSql(queryComando, parametrosSql);
        }

        #endregion VENDA TOTAIS

        #region VENDA VENDEDORES

        /// <summary>
        /// Net value and net quantity per seller, highest value first. A note with no seller, or a
        /// seller with no person, groups under "SEM INFORMAÇÃO". Sellers who share the same
        /// uppercased name merge into one row.
        /// </summary>
        public IQueryable<VendaLiquidaVendedoresDTO> ListarVendedoresVendaLiquida(int codigoEmpresa, string locais, DateTime? dataInicial, DateTime? dataFinal)
        {
            var autenticacaoData = new RepositoryBase<VendaLiquidaVendedoresDTO>(new MelbeTroContext());

            List<object> parametrosSql = new List<object>();

            parametrosSql.Add(codigoEmpresa);
            parametrosSql.Add(dataInicial);
            parametrosSql.Add(dataFinal);

            // The outer select * wrapper exists so the final ORDER BY can name the computed
            // valor_total column.
            string queryComando = @"select * from 
                        (SELECT
                          x.vendedor_nome as vendedor, 
	                      coalesce(sum(x.vlr_total_venda) - sum(x.vlr_total_devvenda),0) as valor_total,
	                      coalesce(sum(x.qtde_venda) - sum(x.qtde_devvenda),0) as qtde_total
                        FROM
                          (SELECT COALESCE(nfi.nfi_qtde, 0::numeric) AS qtde_venda,
                              0 AS qtde_devvenda,
                              upper(COALESCE(pessoavend.pes_nome, 'SEM INFORMAÇÃO'::character varying)::text) AS vendedor_nome,
                              CASE
                                  WHEN nfi.nfi_compoevalornota = true THEN COALESCE(nfi.nfi_valorunitario, 0::numeric) * COALESCE(nfi.nfi_qtde, 0::numeric) + COALESCE(nfi.nfi_valorfrete, 0::numeric) + COALESCE(nfi.nfi_valorseguro, 0::numeric) + COALESCE(nfi.nfi_valoroutros, 0::numeric) + COALESCE(nig.nig_valoricmsst, 0::numeric) + COALESCE(npi.npi_valoripi, 0::numeric) - COALESCE(nfi.nfi_valordesconto, 0::numeric)
                                  ELSE 0::numeric
                              END AS vlr_total_venda,
                              0 AS vlr_total_devvenda
                             FROM notafiscalitem nfi
                               JOIN notafiscal ntf ON nfi.ntf_id = ntf.ntf_id
                               JOIN local loc ON ntf.loc_id = loc.loc_id
                               JOIN empresa emp ON loc.emp_id = emp.emp_id
                               JOIN produto pro ON nfi.pro_id = pro.pro_id
                               LEFT JOIN nfitemicms nig ON nfi.nfi_id = nig.nfi_id
                               LEFT JOIN nfitemipi npi ON nfi.nfi_id = npi.nfi_id
                               LEFT JOIN vendedor ven ON ven.ven_id = ntf.ven_id
                               LEFT JOIN pessoa pessoavend ON pessoavend.pes_id = ven.pes_id
                            WHERE ntf.ntf_status = 1 AND ntf.ntf_tipooperacao = 1 AND ntf.ntf_ambiente = 1 AND ntf.ntf_tiponota = 0
		                    and emp.emp_id = {0}";

            if (dataInicial != null)
            {
                // This is the start bound of the sales branch. The return branch repeats it below
                // so that both sides cover the same days.
                queryComando += " and cast(ntf.ntf_datainclusao as date) >= cast({1} as date)";
            }

            if (dataFinal != null)
            {
                queryComando += " and cast(ntf.ntf_datainclusao as date) <= cast({2} as date)";
            }

            if (locais != null)
            {
                queryComando += " and ntf.loc_id in (" + FiltrarIds(locais) + ")";
            }

            // The return branch groups by the seller named on the return note itself. The name is
            // uppercased but not trimmed, unlike in the customer and supplier views, so names that
            // differ only in surrounding spaces stay in separate rows.
            queryComando += @"
            UNION ALL
            SELECT 0 AS qtde_venda,
              COALESCE(nfi.nfi_qtde, 0::numeric) AS qtde_devvenda,
              upper(COALESCE(pessoavend.pes_nome, 'SEM INFORMAÇÃO'::character varying)::text) AS vendedor_nome,
              0 AS vlr_total_venda,
              CASE
                  WHEN nfi.nfi_compoevalornota = true THEN COALESCE(nfi.nfi_valorunitario, 0::numeric) * COALESCE(nfi.nfi_qtde, 0::numeric) + COALESCE(nfi.nfi_valorfrete, 0::numeric) + COALESCE(nfi.nfi_valorseguro, 0::numeric) + COALESCE(nfi.nfi_valoroutros, 0::numeric) + COALESCE(nig.nig_valoricmsst, 0::numeric) + COALESCE(npi.npi_valoripi, 0::numeric) - COALESCE(nfi.nfi_valordesconto, 0::numeric)
                  ELSE 0::numeric
              END AS vlr_total_devvenda
             FROM notafiscalitem nfi
               JOIN notafiscal ntf ON nfi.ntf_id = ntf.ntf_id
               JOIN local loc ON ntf.loc_id = loc.loc_id
               JOIN empresa emp ON loc.emp_id = emp.emp_id
               JOIN produto pro ON nfi.pro_id = pro.pro_id
               LEFT JOIN nfitemicms nig ON nfi.nfi_id = nig.nfi_id
               LEFT JOIN nfitemipi npi ON nfi.nfi_id = npi.nfi_id
               LEFT JOIN vendedor ven ON ven.ven_id = ntf.ven_id
               LEFT JOIN pessoa pessoavend ON pessoavend.pes_id = ven.pes_id
            WHERE ntf.ntf_status = 1 AND ntf.ntf_tipooperacao = 0 AND ntf.ntf_ambiente = 1 AND ntf.ntf_tiponota = 4
		    and emp.emp_id = {0}";

            if (dataInicial != null)
            {
                queryComando += " and cast(ntf.ntf_datainclusao as date) >= cast({1} as date)";
            }

            if (dataFinal != null)
            {
                queryComando += " and cast(ntf.ntf_datainclusao as date) <= cast({2} as date)";
            }

            if (locais != null)
            {
                queryComando += " and ntf.loc_id in (" + FiltrarIds(locais) + ")";
            }

            // The closing text first ends the union subquery (x), then the grouped subquery
            // (vendas), then sorts. Both closers must stay in this order for the parentheses to
            // balance.
            queryComando += ") AS x GROUP BY 1) as vendas order by vendas.valor_total desc";

            // For example, a seller sells 3 units for 300 and takes back 1 unit worth 100, giving
            // valor_total 200 and qtde_total 2. Quantities ignore compoevalornota, so an item that
            // adds no value still adds units.
            return autenticacaoData.ComandoSql(queryComando, parametrosSql);
        }

        #endregion VENDA VENDEDORES

        #region VENDA CIDADES

        /// <summary>
        /// Net sales per destination city and state, taken from the note's own destination fields,
        /// not from the person record. An empty or null city becomes "SEM INFORMACAO", and an empty
        /// or null state becomes "NULO". Empty and null values therefore land in the same group.
        /// </summary>
        public IQueryable<VendaLiquidaCidadesDTO> ListarVendaLiquidaCidades(int codigoEmpresa, string locais, DateTime? dataInicial, DateTime? dataFinal)
        {
            var autenticacaoData = new RepositoryBase<VendaLiquidaCidadesDTO>(new MelbeTroContext());

            List<object> parametrosSql = new List<object>();

            parametrosSql.Add(codigoEmpresa);
            parametrosSql.Add(dataInicial);
            parametrosSql.Add(dataFinal);

            // Only the city is uppercased. The state keeps its stored case, so 'ab' and 'AB' form
            // separate groups. The vendedor and pessoavend joins add no columns to the output.
            string queryComando = @"select * from 
                    (SELECT
                      x.pessoa_cidade as cidade, 
                      x.pessoa_uf as uf, 
	                  coalesce(sum(x.vlr_total_venda) - sum(x.vlr_total_devvenda),0) as valor_total,
	                  coalesce(sum(x.qtde_venda) - sum(x.qtde_devvenda),0) as qtde_total
                    FROM
                      (SELECT 
                        upper(
                              CASE
                                  WHEN ntf.ntf_municipiodest::text = ''::text THEN 'SEM INFORMACAO'::character varying
                                  ELSE COALESCE(ntf.ntf_municipiodest, 'SEM INFORMACAO'::character varying)
                              END::text) AS pessoa_cidade,
                              CASE
                                  WHEN ntf.ntf_ufdest::text = ''::text THEN 'NULO'::character varying
                                  ELSE COALESCE(ntf.ntf_ufdest, 'NULO'::character varying)
                              END AS pessoa_uf,
                          COALESCE(nfi.nfi_qtde, 0::numeric) AS qtde_venda,
                          0 AS qtde_devvenda,
                          CASE
                              WHEN nfi.nfi_compoevalornota = true THEN COALESCE(nfi.nfi_valorunitario, 0::numeric) * COALESCE(nfi.nfi_qtde, 0::numeric) + COALESCE(nfi.nfi_valorfrete, 0::numeric) + COALESCE(nfi.nfi_valorseguro, 0::numeric) + COALESCE(nfi.nfi_valoroutros, 0::numeric) + COALESCE(nig.nig_valoricmsst, 0::numeric) + COALESCE(npi.npi_valoripi, 0::numeric) - COALESCE(nfi.nfi_valordesconto, 0::numeric)
                              ELSE 0::numeric
                          END AS vlr_total_venda,
                          0 AS vlr_total_devvenda
                         FROM notafiscalitem nfi
                           JOIN notafiscal ntf ON nfi.ntf_id = ntf.ntf_id
                           JOIN local loc ON ntf.loc_id = loc.loc_id
                           JOIN empresa emp ON loc.emp_id = emp.emp_id
                           JOIN produto pro ON nfi.pro_id = pro.pro_id
                           LEFT JOIN nfitemicms nig ON nfi.nfi_id = nig.nfi_id
                           LEFT JOIN nfitemipi npi ON nfi.nfi_id = npi.nfi_id
                           LEFT JOIN vendedor ven ON ven.ven_id = ntf.ven_id
                           LEFT JOIN pessoa pessoavend ON pessoavend.pes_id = ven.pes_id
                        WHERE ntf.ntf_status = 1 AND ntf.ntf_tipooperacao = 1 AND ntf.ntf_ambiente = 1 AND ntf.ntf_tiponota = 0
		                and emp.emp_id = {0}";

            if (dataInicial != null)
            {
                // This is the start bound of the sales branch. The return branch below applies the
                // same day bounds, so a return is not netted from a day range its sales do not
                // cover.
                queryComando += " and cast(ntf.ntf_datainclusao as date) >= cast({1} as date)";
            }

            if (dataFinal != null)
            {
                queryComando += " and cast(ntf.ntf_datainclusao as date) <= cast({2} as date)";
            }

            if (locais != null)
            {
                queryComando += " and ntf.loc_id in (" + FiltrarIds(locais) + ")";
            }

            // The return branch repeats both label CASEs exactly. A return is subtracted from a
            // sale group only when its city text and its state text both match that group.
            queryComando += @"
                UNION ALL
                SELECT 
                    upper(
                      CASE
                          WHEN ntf.ntf_municipiodest::text = ''::text THEN 'SEM INFORMACAO'::character varying
                          ELSE COALESCE(ntf.ntf_municipiodest, 'SEM INFORMACAO'::character varying)
                      END::text) AS pessoa_cidade,
                      CASE
                          WHEN ntf.ntf_ufdest::text = ''::text THEN 'NULO'::character varying
                          ELSE COALESCE(ntf.ntf_ufdest, 'NULO'::character varying)
                      END AS pessoa_uf,
                  0 AS qtde_venda,
                  COALESCE(nfi.nfi_qtde, 0::numeric) AS qtde_devvenda,
                  0 AS vlr_total_venda,
                  CASE
                      WHEN nfi.nfi_compoevalornota = true THEN COALESCE(nfi.nfi_valorunitario, 0::numeric) * COALESCE(nfi.nfi_qtde, 0::numeric) + COALESCE(nfi.nfi_valorfrete, 0::numeric) + COALESCE(nfi.nfi_valorseguro, 0::numeric) + COALESCE(nfi.nfi_valoroutros, 0::numeric) + COALESCE(nig.nig_valoricmsst, 0::numeric) + COALESCE(npi.npi_valoripi, 0::numeric) - COALESCE(nfi.nfi_valordesconto, 0::numeric)
                      ELSE 0::numeric
                  END AS vlr_total_devvenda
                 FROM notafiscalitem nfi
                   JOIN notafiscal ntf ON nfi.ntf_id = ntf.ntf_id
                   JOIN local loc ON ntf.loc_id = loc.loc_id
                   JOIN empresa emp ON loc.emp_id = emp.emp_id
                   JOIN produto pro ON nfi.pro_id = pro.pro_id
                   LEFT JOIN nfitemicms nig ON nfi.nfi_id = nig.nfi_id
                   LEFT JOIN nfitemipi npi ON nfi.nfi_id = npi.nfi_id
                   LEFT JOIN vendedor ven ON ven.ven_id = ntf.ven_id
                   LEFT JOIN pessoa pessoavend ON pessoavend.pes_id = ven.pes_id
                WHERE ntf.ntf_status = 1 AND ntf.ntf_tipooperacao = 0 AND ntf.ntf_ambiente = 1 AND ntf.ntf_tiponota = 4
		        and emp.emp_id = {0}";

            if (dataInicial != null)
            {
                queryComando += " and cast(ntf.ntf_datainclusao as date) >= cast({1} as date)";
            }

            if (dataFinal != null)
            {
                queryComando += " and cast(ntf.ntf_datainclusao as date) <= cast({2} as date)";
            }

            if (locais != null)
            {
                queryComando += " and ntf.loc_id in (" + FiltrarIds(locais) + ")";
            }

            // Groups by city and state together, so one city name under two states gives two rows.
            queryComando += ") AS x GROUP BY 1, 2) as vendas order by vendas.valor_total desc";

            // For example, sales of 1000 to one city and state with returns of 200 there give
            // valor_total 800. A return whose destination fields are empty lands in the row
            // labelled SEM INFORMACAO and NULO.
            return autenticacaoData.ComandoSql(queryComando, parametrosSql);
        }

        #endregion VENDA CIDADES

        #region VENDA CLIENTE

        /// <summary>
        /// Net value and quantity per customer name, trimmed and uppercased, highest first.
        /// Different people with the same name merge into one row. Notes with no person fall under
        /// "SEM INFORMAÇÃO".
        /// </summary>
        public IQueryable<VendaLiquidaClientesDTO> ListarVendaLiquidaClientes(int codigoEmpresa, string locais, DateTime? dataInicial, DateTime? dataFinal)
        {
            var autenticacaoData = new RepositoryBase<VendaLiquidaClientesDTO>(new MelbeTroContext());

            List<object> parametrosSql = new List<object>();

            parametrosSql.Add(codigoEmpresa);
            parametrosSql.Add(dataInicial);
            parametrosSql.Add(dataFinal);

            // The customer is the note's own person, joined through ntf.pes_id. Names are trimmed
            // and uppercased before grouping, so ' abc ' and 'ABC' form one row. The vendedor join
            // adds no columns here.
            string queryComando = @"select * from 
                    (SELECT
                      x.pessoa_nome as cliente, 
	                  coalesce(sum(x.vlr_total_venda) - sum(x.vlr_total_devvenda),0) as valor_total,
	                  coalesce(sum(x.qtde_venda) - sum(x.qtde_devvenda),0) as qtde_total
                    FROM
                      (SELECT upper(btrim(COALESCE(pes.pes_nome, 'SEM INFORMAÇÃO'::character varying)::text)) AS pessoa_nome,
                          COALESCE(nfi.nfi_qtde, 0::numeric) AS qtde_venda,
                          0 AS qtde_devvenda,
                          CASE
                              WHEN nfi.nfi_compoevalornota = true THEN COALESCE(nfi.nfi_valorunitario, 0::numeric) * COALESCE(nfi.nfi_qtde, 0::numeric) + COALESCE(nfi.nfi_valorfrete, 0::numeric) + COALESCE(nfi.nfi_valorseguro, 0::numeric) + COALESCE(nfi.nfi_valoroutros, 0::numeric) + COALESCE(nig.nig_valoricmsst, 0::numeric) + COALESCE(npi.npi_valoripi, 0::numeric) - COALESCE(nfi.nfi_valordesconto, 0::numeric)
                              ELSE 0::numeric
                          END AS vlr_total_venda,
                          0 AS vlr_total_devvenda
                         FROM notafiscalitem nfi
                           JOIN notafiscal ntf ON nfi.ntf_id = ntf.ntf_id
                           JOIN local loc ON ntf.loc_id = loc.loc_id
                           JOIN empresa emp ON loc.emp_id = emp.emp_id
                           JOIN produto pro ON nfi.pro_id = pro.pro_id
                           LEFT JOIN nfitemicms nig ON nfi.nfi_id = nig.nfi_id
                           LEFT JOIN nfitemipi npi ON nfi.nfi_id = npi.nfi_id
                           LEFT JOIN vendedor ven ON ven.ven_id = ntf.ven_id
                           LEFT JOIN pessoa pes ON ntf.pes_id = pes.pes_id
                        WHERE ntf.ntf_status = 1 AND ntf.ntf_tipooperacao = 1 AND ntf.ntf_ambiente = 1 AND ntf.ntf_tiponota = 0
		                and emp.emp_id = {0}";

            if (dataInicial != null)
            {
                queryComando += " and cast(ntf.ntf_datainclusao as date) >= cast({1} as date)";
            }

            if (dataFinal != null)
            {
                queryComando += " and cast(ntf.ntf_datainclusao as date) <= cast({2} as date)";
            }

            if (locais != null)
            {
                queryComando += " and ntf.loc_id in (" + FiltrarIds(locais) + ")";
            }

            // Returns are credited back to the person on the return note. They use the same
            // trimmed, uppercased name, so they net against that name's sales.
            queryComando += @"
                UNION ALL
                SELECT upper(btrim(COALESCE(pes.pes_nome, 'SEM INFORMAÇÃO'::character varying)::text)) AS pessoa_nome,
                  0 AS qtde_venda,
                  COALESCE(nfi.nfi_qtde, 0::numeric) AS qtde_devvenda,
                  0 AS vlr_total_venda,
                  CASE
                      WHEN nfi.nfi_compoevalornota = true THEN COALESCE(nfi.nfi_valorunitario, 0::numeric) * COALESCE(nfi.nfi_qtde, 0::numeric) + COALESCE(nfi.nfi_valorfrete, 0::numeric) + COALESCE(nfi.nfi_valorseguro, 0::numeric) + COALESCE(nfi.nfi_valoroutros, 0::numeric) + COALESCE(nig.nig_valoricmsst, 0::numeric) + COALESCE(npi.npi_valoripi, 0::numeric) - COALESCE(nfi.nfi_valordesconto, 0::numeric)
                      ELSE 0::numeric
                  END AS vlr_total_devvenda
                 FROM notafiscalitem nfi
                   JOIN notafiscal ntf ON nfi.ntf_id = ntf.ntf_id
                   JOIN local loc ON ntf.loc_id = loc.loc_id
                   JOIN empresa emp ON loc.emp_id = emp.emp_id
                   JOIN produto pro ON nfi.pro_id = pro.pro_id
                   LEFT JOIN nfitemicms nig ON nfi.nfi_id = nig.nfi_id
                   LEFT JOIN nfitemipi npi ON nfi.nfi_id = npi.nfi_id
                   LEFT JOIN vendedor ven ON ven.ven_id = ntf.ven_id
                   LEFT JOIN pessoa pes ON ntf.pes_id = pes.pes_id
                WHERE ntf.ntf_status = 1 AND ntf.ntf_tipooperacao = 0 AND ntf.ntf_ambiente = 1 AND ntf.ntf_tiponota = 4
		        and emp.emp_id = {0}";

            if (dataInicial != null)
            {
                queryComando += " and cast(ntf.ntf_datainclusao as date) >= cast({1} as date)";
            }

            if (dataFinal != null)
            {
                queryComando += " and cast(ntf.ntf_datainclusao as date) <= cast({2} as date)";
            }

            if (locais != null)
            {
                queryComando += " and ntf.loc_id in (" + FiltrarIds(locais) + ")";
            }

            queryComando += ") AS x GROUP BY 1) as vendas order by vendas.valor_total desc";

            // For example, a customer with sales of 450 over 5 units and returns of 50 over 1 unit
            // gets valor_total 400 and qtde_total 4.
            return autenticacaoData.ComandoSql(queryComando, parametrosSql);
        }

        #endregion VENDA CLIENTE

        #endregion DASHBOARD VENDA

        #region DASHBOARD COMPRA

        #region COMPRA TOTAIS

        /// <summary>
        /// Purchase totals mirror the sales totals with the operation codes swapped. Purchases are
        /// tipooperacao 0 with tiponota 1. Purchase returns are tipooperacao 1 with tiponota 4.
        /// Always one row, with zeros when empty.
        /// </summary>
        public IQueryable<TotalizadoresCompraDTO> ListarTotalizadoresCompra(int codigoEmpresa, string locais, DateTime? dataInicial, DateTime? dataFinal)
        {
            var autenticacaoData = new RepositoryBase<TotalizadoresCompraDTO>(new MelbeTroContext());

            List<object> parametrosSql = new List<object>();

            parametrosSql.Add(codigoEmpresa);
            parametrosSql.Add(dataInicial);
            parametrosSql.Add(dataFinal);

            // Purchase items are valued by the same per-item formula as sales, with the same
            // compoevalornota rule. Both the purchase and the purchase-return branch also require
            // ntf_status 1 and ntf_ambiente 1.
            string queryComando = @"select
	                    coalesce(sum(compras.vlr_total_compra),0) as vlr_total_compra,
	                    coalesce(sum(compras.vlr_total_devcompra),0) as vlr_total_devcompra,
	                    coalesce(sum(compras.vlr_total_compra) - sum(compras.vlr_total_devcompra),0) as vlr_compraliquida
                    from
	                    (
	                    select CASE
			                    WHEN nfi.nfi_compoevalornota = true THEN COALESCE(nfi.nfi_valorunitario, 0::numeric) * COALESCE(nfi.nfi_qtde, 0::numeric) + COALESCE(nfi.nfi_valorfrete, 0::numeric) + COALESCE(nfi.nfi_valorseguro, 0::numeric) + COALESCE(nfi.nfi_valoroutros, 0::numeric) + COALESCE(nig.nig_valoricmsst, 0::numeric) + COALESCE(npi.npi_valoripi, 0::numeric) - COALESCE(nfi.nfi_valordesconto, 0::numeric)
			                    ELSE 0::numeric
		                    END AS vlr_total_compra,
		                    0 AS vlr_total_devcompra
	                    from
		                    notafiscalitem nfi
	                    join notafiscal ntf on nfi.ntf_id = ntf.ntf_id
	                    join local loc on ntf.loc_id = loc.loc_id
	                    join empresa emp on loc.emp_id = emp.emp_id
	                    join produto pro on	nfi.pro_id = pro.pro_id
	                    left join nfitemicms nig on	nfi.nfi_id = nig.nfi_id
	                    left join nfitemipi npi on nfi.nfi_id = npi.nfi_id
	                    where ntf.ntf_status = 1
		                    and ntf.ntf_tipooperacao = 0 AND ntf.ntf_ambiente = 1
		                    and ntf.ntf_tiponota = 1
		                    and emp.emp_id = {0}";

            if (dataInicial != null)
            {
                // This is a calendar-day bound, as in the sales totals. The return branch repeats
                // it so both sides cover the same days.
                queryComando += " and cast(ntf.ntf_datainclusao as date) >= cast({1} as date)";
            }

            if (dataFinal != null)
            {
                queryComando += " and cast(ntf.ntf_datainclusao as date) <= cast({2} as date)";
            }

            if (locais != null)
            {
                queryComando += " and ntf.loc_id in (" + FiltrarIds(locais) + ")";
            }

            // The return branch must have the same column count and order as the purchase branch
            // above, because UNION ALL aligns by position.
            queryComando += @"
            union all
	        select 0 AS vlr_total_compra,
		        CASE
			        WHEN nfi.nfi_compoevalornota = true THEN COALESCE(nfi.nfi_valorunitario, 0::numeric) * COALESCE(nfi.nfi_qtde, 0::numeric) + COALESCE(nfi.nfi_valorfrete, 0::numeric) + COALESCE(nfi.nfi_valorseguro, 0::numeric) + COALESCE(nfi.nfi_valoroutros, 0::numeric) + COALESCE(nig.nig_valoricmsst, 0::numeric) + COALESCE(npi.npi_valoripi, 0::numeric) - COALESCE(nfi.nfi_valordesconto, 0::numeric)
			        ELSE 0::numeric
		        END AS vlr_total_devcompra
	        from
		        notafiscalitem nfi
	        join notafiscal ntf on nfi.ntf_id = ntf.ntf_id
	        join local loc on ntf.loc_id = loc.loc_id
	        join empresa emp on	loc.emp_id = emp.emp_id
	        join produto pro on	nfi.pro_id = pro.pro_id
	        left join nfitemicms nig on	nfi.nfi_id = nig.nfi_id
	        left join nfitemipi npi on nfi.nfi_id = npi.nfi_id
	        where ntf.ntf_status = 1
		        and ntf.ntf_tipooperacao = 1 AND ntf.ntf_ambiente = 1
		        and ntf.ntf_tiponota = 4
		        and emp.emp_id = {0}";

            if (dataInicial != null)
            {
                queryComando += " and cast(ntf.ntf_datainclusao as date) >= cast({1} as date)";
            }

            if (dataFinal != null)
            {
                queryComando += " and cast(ntf.ntf_datainclusao as date) <= cast({2} as date)";
            }

            if (locais != null)
            {
                queryComando += " and ntf.loc_id in (" + FiltrarIds(locais) + ")";
            }

            // This closes the union, and the outer select returns one row. For example, purchases
            // of 900 and purchase returns of 100 give 900, 100 and 800.
            queryComando += ") as compras";

            return autenticacaoData.ComandoSql(queryComando, parametrosSql);
        }

        #endregion COMPRA TOTAIS

        #region COMPRA DIARIA

        /// <summary>
        /// Net purchases per day. As in ListarVendaLiquidaDiaria, both dates are required and
        /// compared against the full timestamp, not just the date.
        /// </summary>
        public IQueryable<CompraLiquidaDiariaDTO> ListarCompraLiquidaDiaria(int codigoEmpresa, string locais, DateTime dataInicial, DateTime dataFinal)
        {
            var autenticacaoData = new RepositoryBase<CompraLiquidaDiariaDTO>(new MelbeTroContext());

            List<object> parametrosSql = new List<object>();

            parametrosSql.Add(codigoEmpresa);
            parametrosSql.Add(dataInicial);
            // Both dates are plain DateTime here and cannot be null, because {1} and {2} are
            // written into both branches unconditionally.
            parametrosSql.Add(dataFinal);

            string queryComando = @"SELECT compras.data_inclusao::TIMESTAMP::DATE as data,
                  coalesce(sum(compras.vlr_total_compra) - sum(compras.vlr_total_devcompra),0) AS total
                 FROM ( SELECT ntf.ntf_datainclusao AS data_inclusao,
                          CASE
	                            WHEN nfi.nfi_compoevalornota = true THEN COALESCE(nfi.nfi_valorunitario, 0::numeric) * COALESCE(nfi.nfi_qtde, 0::numeric) + COALESCE(nfi.nfi_valorfrete, 0::numeric) + COALESCE(nfi.nfi_valorseguro, 0::numeric) + COALESCE(nfi.nfi_valoroutros, 0::numeric) + COALESCE(nig.nig_valoricmsst, 0::numeric) + COALESCE(npi.npi_valoripi, 0::numeric) - COALESCE(nfi.nfi_valordesconto, 0::numeric)
	                            ELSE 0::numeric
	                        END AS vlr_total_compra,
                          0 AS vlr_total_devcompra
                         FROM notafiscalitem nfi
                           JOIN notafiscal ntf ON nfi.ntf_id = ntf.ntf_id
                           JOIN local loc ON ntf.loc_id = loc.loc_id
                           JOIN empresa emp ON loc.emp_id = emp.emp_id
                           JOIN produto pro ON nfi.pro_id = pro.pro_id
                           LEFT JOIN nfitemicms nig ON nfi.nfi_id = nig.nfi_id
                           LEFT JOIN nfitemipi npi ON nfi.nfi_id = npi.nfi_id
                           LEFT JOIN pessoa pes ON ntf.pes_id = pes.pes_id
                        WHERE ntf.ntf_status = 1
			                and ntf.ntf_tipooperacao = 0 AND ntf.ntf_ambiente = 1
			                and ntf.ntf_tiponota = 1
			                and emp.emp_id = {0}
			                and ntf.ntf_datainclusao >= {1}
			                and ntf.ntf_datainclusao <= {2}";

            if (locais != null)
            {
                // This location clause for the purchase branch follows the date bounds, which are
                // already part of the fixed text above.
                queryComando += " and ntf.loc_id in (" + FiltrarIds(locais) + ")";
            }

            // In the return branch the first column is the inclusion timestamp, matching
            // data_inclusao above. Returns therefore fall on the day they were included and net
            // against that day's purchases.
            queryComando += @"
            UNION ALL
            SELECT ntf.ntf_datainclusao AS data_inclusao,
              0 AS vlr_total_compra,
                  CASE
                        WHEN nfi.nfi_compoevalornota = true THEN COALESCE(nfi.nfi_valorunitario, 0::numeric) * COALESCE(nfi.nfi_qtde, 0::numeric) + COALESCE(nfi.nfi_valorfrete, 0::numeric) + COALESCE(nfi.nfi_valorseguro, 0::numeric) + COALESCE(nfi.nfi_valoroutros, 0::numeric) + COALESCE(nig.nig_valoricmsst, 0::numeric) + COALESCE(npi.npi_valoripi, 0::numeric) - COALESCE(nfi.nfi_valordesconto, 0::numeric)
                        ELSE 0::numeric
                    END AS vlr_total_devcompra
            FROM notafiscalitem nfi
               JOIN notafiscal ntf ON nfi.ntf_id = ntf.ntf_id
               JOIN local loc ON ntf.loc_id = loc.loc_id
               JOIN empresa emp ON loc.emp_id = emp.emp_id
               JOIN produto pro ON nfi.pro_id = pro.pro_id
               LEFT JOIN nfitemicms nig ON nfi.nfi_id = nig.nfi_id
               LEFT JOIN nfitemipi npi ON nfi.nfi_id = npi.nfi_id
               LEFT JOIN pessoa pes ON ntf.pes_id = pes.pes_id
            WHERE ntf.ntf_status = 1 AND ntf.ntf_tipooperacao = 1 AND ntf.ntf_ambiente = 1 AND ntf.ntf_tiponota = 4
			    and emp.emp_id = {0}
	            and ntf.ntf_datainclusao >= {1}
			    and ntf.ntf_datainclusao <= {2}";

            if (locais != null)
            {
                queryComando += " and ntf.loc_id in (" + FiltrarIds(locais) + ")";
            }

            // Days with no purchase or return notes produce no row. A caller charting a continuous
            // range has to fill the gaps.
            queryComando += ") as compras GROUP BY 1 ORDER BY 1 ASC";

            // For example, purchases of 300 and 200 on one day and a return of 50 on that day give
            // one row for the day with total 450.
            return autenticacaoData.ComandoSql(queryComando, parametrosSql);
        }

        #endregion COMPRA DIARIA

        #region COMPRA FORNECEDORES

        /// <summary>
        /// Net purchase value and quantity per supplier name, highest first. Same-named suppliers
        /// merge into one row, and notes with no person fall under "SEM INFORMAÇÃO".
        /// </summary>
        public IQueryable<CompraLiquidaFornecedoresDTO> ListarFornecedoresCompraLiquida(int codigoEmpresa, string locais, DateTime? dataInicial, DateTime? dataFinal)
        {
            var autenticacaoData = new RepositoryBase<CompraLiquidaFornecedoresDTO>(new MelbeTroContext());

            List<object> parametrosSql = new List<object>();

            parametrosSql.Add(codigoEmpresa);
            parametrosSql.Add(dataInicial);
            parametrosSql.Add(dataFinal);

            // The supplier is the note's person, trimmed and uppercased as for customers. Purchase
            // quantity, like purchase value, is taken only from notes with tipooperacao 0 and
            // tiponota 1.
            string queryComando = @"select * from 
                    (SELECT
                      x.pessoa_nome as fornecedor, 
	                  coalesce(sum(x.vlr_total_compra) - sum(x.vlr_total_devcompra),0) as valor_total,
	                  coalesce(sum(x.qtde_compra) - sum(x.qtde_devcompra),0) as qtde_total
                    FROM
                      (SELECT COALESCE(nfi.nfi_qtde, 0::numeric) AS qtde_compra,
                          0 AS qtde_devcompra,
                          upper(btrim(COALESCE(pes.pes_nome, 'SEM INFORMAÇÃO'::character varying)::text)) AS pessoa_nome,
                          CASE
                              WHEN nfi.nfi_compoevalornota = true THEN COALESCE(nfi.nfi_valorunitario, 0::numeric) * COALESCE(nfi.nfi_qtde, 0::numeric) + COALESCE(nfi.nfi_valorfrete, 0::numeric) + COALESCE(nfi.nfi_valorseguro, 0::numeric) + COALESCE(nfi.nfi_valoroutros, 0::numeric) + COALESCE(nig.nig_valoricmsst, 0::numeric) + COALESCE(npi.npi_valoripi, 0::numeric) - COALESCE(nfi.nfi_valordesconto, 0::numeric)
                              ELSE 0::numeric
                          END AS vlr_total_compra,
                          0 AS vlr_total_devcompra
                         FROM notafiscalitem nfi
                           JOIN notafiscal ntf ON nfi.ntf_id = ntf.ntf_id
                           JOIN local loc ON ntf.loc_id = loc.loc_id
                           JOIN empresa emp ON loc.emp_id = emp.emp_id
                           JOIN produto pro ON nfi.pro_id = pro.pro_id
                           LEFT JOIN nfitemicms nig ON nfi.nfi_id = nig.nfi_id
                           LEFT JOIN nfitemipi npi ON nfi.nfi_id = npi.nfi_id
                           LEFT JOIN pessoa pes ON ntf.pes_id = pes.pes_id
                        WHERE ntf.ntf_status = 1 AND ntf.ntf_tipooperacao = 0 AND ntf.ntf_ambiente = 1 AND ntf.ntf_tiponota = 1
		                and emp.emp_id = {0}";

            if (dataInicial != null)
            {
                queryComando += " and cast(ntf.ntf_datainclusao as date) >= cast({1} as date)";
            }

            if (dataFinal != null)
            {
                queryComando += " and cast(ntf.ntf_datainclusao as date) <= cast({2} as date)";
            }

            if (locais != null)
            {
                queryComando += " and ntf.loc_id in (" + FiltrarIds(locais) + ")";
            }

            // Purchase returns go back to the person on the return note, under the same trimmed,
            // uppercased name, so they net against that supplier's purchases.
            queryComando += @"
                UNION ALL
                SELECT 0 AS qtde_compra,
                  COALESCE(nfi.nfi_qtde, 0::numeric) AS qtde_devcompra,
                  upper(btrim(COALESCE(pes.pes_nome, 'SEM INFORMAÇÃO'::character varying)::text)) AS pessoa_nome,
                  0 AS vlr_total_compra,
                  CASE
                      WHEN nfi.nfi_compoevalornota = true THEN COALESCE(nfi.nfi_valorunitario, 0::numeric) * COALESCE(nfi.nfi_qtde, 0::numeric) + COALESCE(nfi.nfi_valorfrete, 0::numeric) + COALESCE(nfi.nfi_valorseguro, 0::numeric) + COALESCE(nfi.nfi_valoroutros, 0::numeric) + COALESCE(nig.nig_valoricmsst, 0::numeric) + COALESCE(npi.npi_valoripi, 0::numeric) - COALESCE(nfi.nfi_valordesconto, 0::numeric)
                      ELSE 0::numeric
                  END AS vlr_total_devcompra
                FROM notafiscalitem nfi
                   JOIN notafiscal ntf ON nfi.ntf_id = ntf.ntf_id
                   JOIN local loc ON ntf.loc_id = loc.loc_id
                   JOIN empresa emp ON loc.emp_id = emp.emp_id
                   JOIN produto pro ON nfi.pro_id = pro.pro_id
                   LEFT JOIN nfitemicms nig ON nfi.nfi_id = nig.nfi_id
                   LEFT JOIN nfitemipi npi ON nfi.nfi_id = npi.nfi_id
                   LEFT JOIN pessoa pes ON ntf.pes_id = pes.pes_id
                WHERE ntf.ntf_status = 1 AND ntf.ntf_tipooperacao = 1 AND ntf.ntf_ambiente = 1 AND ntf.ntf_tiponota = 4
		        and emp.emp_id = {0}";

            if (dataInicial != null)
            {
                queryComando += " and cast(ntf.ntf_datainclusao as date) >= cast({1} as date)";
            }

            if (dataFinal != null)
            {
                queryComando += " and cast(ntf.ntf_datainclusao as date) <= cast({2} as date)";
            }

            if (locais != null)
            {
                queryComando += " and ntf.loc_id in (" + FiltrarIds(locais) + ")";
            }

            // For example, purchases of 1200 over 10 units and returns of 200 over 2 units give
            // valor_total 1000 and qtde_total 8.
            queryComando += ") AS x GROUP BY 1) as compras order by compras.valor_total desc";

            return autenticacaoData.ComandoSql(queryComando, parametrosSql);
        }

        #endregion COMPRA FORNECEDORES

        #region COMPRA CIDADES

        /// <summary>
        /// Net purchases per destination city and state of the note, with the same empty/null
        /// labels as the sales version. The seller joins have no effect on the result columns.
        /// </summary>
        public IQueryable<CompraLiquidaCidadesDTO> ListarCompraLiquidaCidades(int codigoEmpresa, string locais, DateTime? dataInicial, DateTime? dataFinal)
        {
            var autenticacaoData = new RepositoryBase<CompraLiquidaCidadesDTO>(new MelbeTroContext());

            List<object> parametrosSql = new List<object>();

            parametrosSql.Add(codigoEmpresa);
            parametrosSql.Add(dataInicial);
            parametrosSql.Add(dataFinal);

            // The city is uppercased and the state is not, so state codes that differ in case form
            // separate groups, as in the sales version.
            string queryComando = @"select * from 
                    (SELECT
                      x.pessoa_cidade as cidade, 
                      x.pessoa_uf as uf, 
	                  coalesce(sum(x.vlr_total_compra) - sum(x.vlr_total_devcompra),0) as valor_total,
	                  coalesce(sum(x.qtde_compra) - sum(x.qtde_devcompra),0) as qtde_total
                    FROM
                      (SELECT 
                        upper(
                              CASE
                                  WHEN ntf.ntf_municipiodest::text = ''::text THEN 'SEM INFORMACAO'::character varying
                                  ELSE COALESCE(ntf.ntf_municipiodest, 'SEM INFORMACAO'::character varying)
                              END::text) AS pessoa_cidade,
                              CASE
                                  WHEN ntf.ntf_ufdest::text = ''::text THEN 'NULO'::character varying
                                  ELSE COALESCE(ntf.ntf_ufdest, 'NULO'::character varying)
                              END AS pessoa_uf,
                          COALESCE(nfi.nfi_qtde, 0::numeric) AS qtde_compra,
                          0 AS qtde_devcompra,
                          CASE
                              WHEN nfi.nfi_compoevalornota = true THEN COALESCE(nfi.nfi_valorunitario, 0::numeric) * COALESCE(nfi.nfi_qtde, 0::numeric) + COALESCE(nfi.nfi_valorfrete, 0::numeric) + COALESCE(nfi.nfi_valorseguro, 0::numeric) + COALESCE(nfi.nfi_valoroutros, 0::numeric) + COALESCE(nig.nig_valoricmsst, 0::numeric) + COALESCE(npi.npi_valoripi, 0::numeric) - COALESCE(nfi.nfi_valordesconto, 0::numeric)
                              ELSE 0::numeric
                          END AS vlr_total_compra,
                          0 AS vlr_total_devcompra
                         FROM notafiscalitem nfi
                           JOIN notafiscal ntf ON nfi.ntf_id = ntf.ntf_id
                           JOIN local loc ON ntf.loc_id = loc.loc_id
                           JOIN empresa emp ON loc.emp_id = emp.emp_id
                           JOIN produto pro ON nfi.pro_id = pro.pro_id
                           LEFT JOIN nfitemicms nig ON nfi.nfi_id = nig.nfi_id
                           LEFT JOIN nfitemipi npi ON nfi.nfi_id = npi.nfi_id
                           LEFT JOIN vendedor ven ON ven.ven_id = ntf.ven_id
                           LEFT JOIN pessoa pessoavend ON pessoavend.pes_id = ven.pes_id
                        WHERE ntf.ntf_status = 1 AND ntf.ntf_tipooperacao = 0 AND ntf.ntf_ambiente = 1 AND ntf.ntf_tiponota = 1
		                and emp.emp_id = {0}";

            if (dataInicial != null)
            {
                queryComando += " and cast(ntf.ntf_datainclusao as date) >= cast({1} as date)";
            }

            if (dataFinal != null)
            {
                queryComando += " and cast(ntf.ntf_datainclusao as date) <= cast({2} as date)";
            }

            if (locais != null)
            {
                queryComando += " and ntf.loc_id in (" + FiltrarIds(locais) + ")";
            }

            // The return branch uses the same label CASEs. A return is subtracted only from the
            // group whose city and state texts match it exactly.
            queryComando += @"
                UNION ALL
                SELECT 
                    upper(
                      CASE
                          WHEN ntf.ntf_municipiodest::text = ''::text THEN 'SEM INFORMACAO'::character varying
                          ELSE COALESCE(ntf.ntf_municipiodest, 'SEM INFORMACAO'::character varying)
                      END::text) AS pessoa_cidade,
                      CASE
                          WHEN ntf.ntf_ufdest::text = ''::text THEN 'NULO'::character varying
                          ELSE COALESCE(ntf.ntf_ufdest, 'NULO'::character varying)
                      END AS pessoa_uf,
                  0 AS qtde_compra,
                  COALESCE(nfi.nfi_qtde, 0::numeric) AS qtde_devcompra,
                  0 AS vlr_total_compra,
                  CASE
                      WHEN nfi.nfi_compoevalornota = true THEN COALESCE(nfi.nfi_valorunitario, 0::numeric) * COALESCE(nfi.nfi_qtde, 0::numeric) + COALESCE(nfi.nfi_valorfrete, 0::numeric) + COALESCE(nfi.nfi_valorseguro, 0::numeric) + COALESCE(nfi.nfi_valoroutros, 0::numeric) + COALESCE(nig.nig_valoricmsst, 0::numeric) + COALESCE(npi.npi_valoripi, 0::numeric) - COALESCE(nfi.nfi_valordesconto, 0::numeric)
                      ELSE 0::numeric
                  END AS vlr_total_devcompra
                FROM notafiscalitem nfi
                   JOIN notafiscal ntf ON nfi.ntf_id = ntf.ntf_id
                   JOIN local loc ON ntf.loc_id = loc.loc_id
                   JOIN empresa emp ON loc.emp_id = emp.emp_id
                   JOIN produto pro ON nfi.pro_id = pro.pro_id
                   LEFT JOIN nfitemicms nig ON nfi.nfi_id = nig.nfi_id
                   LEFT JOIN nfitemipi npi ON nfi.nfi_id = npi.nfi_id
                   LEFT JOIN vendedor ven ON ven.ven_id = ntf.ven_id
                   LEFT JOIN pessoa pessoavend ON pessoavend.pes_id = ven.pes_id
                WHERE ntf.ntf_status = 1 AND ntf.ntf_tipooperacao = 1 AND ntf.ntf_ambiente = 1 AND ntf.ntf_tiponota = 4
		        and emp.emp_id = {0}";

            if (dataInicial != null)
            {
                queryComando += " and cast(ntf.ntf_datainclusao as date) >= cast({1} as date)";
            }

            if (dataFinal != null)
            {
                queryComando += " and cast(ntf.ntf_datainclusao as date) <= cast({2} as date)";
            }

            if (locais != null)
            {
                queryComando += " and ntf.loc_id in (" + FiltrarIds(locais) + ")";
            }

            // Rows come back highest net first. For example, purchases of 700 for one destination
            // with returns of 100 give 600.
            queryComando += ") AS x GROUP BY 1, 2) as compras order by compras.valor_total desc";

            return autenticacaoData.ComandoSql(queryComando, parametrosSql);
        }

        #endregion COMPRA CIDADES

        #endregion DASHBOARD COMPRA

        #region DASHBOARD ESTOQUE

        #region ESTOQUE TOTAIS

        /// <summary>
        /// Stock value for the company at three costs: medium, last purchase, and informed. Only
        /// product/location pairs with positive stock are counted. Costs and quantity come from
        /// database functions evaluated once per pair.
        /// </summary>
        public IQueryable<TotalizadoresEstoqueDTO> ListarTotalizadoresEstoque(int codigoEmpresa, string locais, string filtroMarca, string filtroGrupo, string filtroSubgrupo)
        {
            var autenticacaoData = new RepositoryBase<TotalizadoresEstoqueDTO>(new MelbeTroContext());

            List<object> parametrosSql = new List<object>();

            // Only {0} is used here, so the company id is the only parameter.
            parametrosSql.Add(codigoEmpresa);

            // The lateral join pairs each product with every active location of the product's own
            // company. A product is thus listed once per location, with its cost and stock at that
            // location. The third argument of the functions is passed as null, and the fourth
            // chooses which cost is returned, as the aliases name them.
            string queryComando = @"WITH cte AS
                    (
                    select loc.loc_id as local_id, produto.pro_id, produto.pro_usagrade , produto.pro_codigo, produto.pro_descricao,produto.ump_id,produto.gru_id,grupo.gru_nome,subgrupo.sgp_nome,produto.mar_id,marca.mar_nome, 
	                    f_ultimocustoprodutoestoque(produto.pro_id, loc.loc_id, null, 1) AS vlr_custo_medio,
                        f_ultimocustoprodutoestoque(produto.pro_id, loc.loc_id, null, 2) AS vlr_custo_ultima_compra,
                        f_ultimocustoprodutoestoque(produto.pro_id, loc.loc_id, null, 5) AS vlr_custo_informado,
	                    f_qtdeestoque(produto.pro_id, loc.loc_id, null) as estoque 
                    from produto
                    left join marca on (marca.mar_id = produto.mar_id)
                    left join grupo on (grupo.gru_id = produto.gru_id)
                    left join subgrupo on (subgrupo.sgp_id = produto.sgp_id) 
                    inner join lateral (select loc_id from local where emp_id = produto.emp_id and loc_ativo = true) as loc on true
                    where produto.emp_id = {0}";

            // The location filter applies to the laterally joined locations. A listed location
            // that is inactive or belongs to another company is never joined, so it adds nothing.
            if (locais != null)
            {
                // The marca, grupo and subgrupo filters test the left-joined tables. Once a filter
                // is given, products with no brand, group or subgroup drop out, since a null id
                // fails IN.
                queryComando += " and loc.loc_id in (" + FiltrarIds(locais) + ")";
            }

            // Brand ids are cleaned by FiltrarIds like location ids. An argument with no valid
            // number yields in (NULL) and an empty result.
            if (filtroMarca != null)
            {
                queryComando += " and marca.mar_id in (" + FiltrarIds(filtroMarca) + ")";
            }

            if (filtroGrupo != null)
            {
                queryComando += " and grupo.gru_id in (" + FiltrarIds(filtroGrupo) + ")";
            }

            // These filters sit in the CTE's WHERE, so the cost and stock functions are called
            // only for pairs that pass them. The stock-sign test is applied later.
            if (filtroSubgrupo != null)
            {
                queryComando += " and subgrupo.sgp_id in (" + FiltrarIds(filtroSubgrupo) + ")";
            }

            // The positive-stock test runs after the CTE. The functions are still evaluated for
            // every pair, including those with zero or negative stock. Value is quantity × cost
            // per pair, summed, so each location is valued at its own cost. Example: 4 units at
            // 2.50 plus 1 unit at 3.00 gives 13.00. With no qualifying rows the sums are null,
            // because there is no COALESCE.
            queryComando += @")
             SELECT 
                sum(cte.estoque*cte.vlr_custo_medio) AS vlr_custo_medio,
                sum(cte.estoque*cte.vlr_custo_ultima_compra) AS vlr_custo_ultima_compra,
                sum(cte.estoque*cte.vlr_custo_informado) AS vlr_custo_informado
            FROM cte
            where cte.estoque > 0";

            // The result is one row of three sums. For example, two pairs with 6 units and 2
            // units, medium costs 1.50 and 4.00, and last-purchase costs 2.00 and 5.00, give 17.00
            // and 22.00.
            return autenticacaoData.ComandoSql(queryComando, parametrosSql);
        }

        #endregion ESTOQUE TOTAIS

        #region ESTOQUE GRUPO

        /// <summary>
        /// Stock quantity and value per product group, ordered by quantity descending.
        /// </summary>
        public IQueryable<EstoqueGrupoDTO> ListarEstoqueGrupo(int codigoEmpresa, string locais, string filtroMarca, string filtroGrupo, string filtroSubgrupo)
        {
            var autenticacaoData = new RepositoryBase<EstoqueGrupoDTO>(new MelbeTroContext());

            List<object> parametrosSql = new List<object>();

            parametrosSql.Add(codigoEmpresa);

            // The CTE is the same as in the stock totals: one row per product and active company
            // location, carrying three costs and the stock quantity.
            string queryComando = @"WITH cte AS
                    (
                    select loc.loc_id as local_id, produto.pro_id, produto.pro_usagrade , produto.pro_codigo, produto.pro_descricao,produto.ump_id,produto.gru_id,grupo.gru_nome,subgrupo.sgp_nome,produto.mar_id,marca.mar_nome, 
	                    f_ultimocustoprodutoestoque(produto.pro_id, loc.loc_id, null, 1) AS vlr_custo_medio,
                        f_ultimocustoprodutoestoque(produto.pro_id, loc.loc_id, null, 2) AS vlr_custo_ultima_compra,
                        f_ultimocustoprodutoestoque(produto.pro_id, loc.loc_id, null, 5) AS vlr_custo_informado,
	                    f_qtdeestoque(produto.pro_id, loc.loc_id, null) as estoque 
                    from produto
                    left join marca on (marca.mar_id = produto.mar_id)
                    left join grupo on (grupo.gru_id = produto.gru_id)
                    left join subgrupo on (subgrupo.sgp_id = produto.sgp_id)
                    inner join lateral (select loc_id from local where emp_id = produto.emp_id and loc_ativo = true) as loc on true
                    where produto.emp_id = {0}";

            if (locais != null)
            {
                // This limits which locations are valued, so the per-group sums cover only these
                // locations.
                queryComando += " and loc.loc_id in (" + FiltrarIds(locais) + ")";
            }

            if (filtroMarca != null)
            {
                queryComando += " and marca.mar_id in (" + FiltrarIds(filtroMarca) + ")";
            }

            if (filtroGrupo != null)
            {
                queryComando += " and grupo.gru_id in (" + FiltrarIds(filtroGrupo) + ")";
            }

            if (filtroSubgrupo != null)
            {
                queryComando += " and subgrupo.sgp_id in (" + FiltrarIds(filtroSubgrupo) + ")";
            }

            // Groups by the raw group name but shows it trimmed and uppercased. Names that differ
            // only in case or spacing become separate rows with the same label. Products without a
            // group form one "SEM INFORMAÇÃO" row.
            queryComando += @")
            select COALESCE(upper(btrim(cte.gru_nome::text)), 'SEM INFORMAÇÃO'::text) as grupo, 
 	            sum(cte.estoque) as qtde_saldo_final,
 	            sum(cte.estoque*cte.vlr_custo_medio) AS vlr_custo_medio,
                sum(cte.estoque*cte.vlr_custo_ultima_compra) AS vlr_custo_ultima_compra,
                sum(cte.estoque*cte.vlr_custo_informado) AS vlr_custo_informado
            from cte
            where estoque > 0
            group by cte.gru_nome 
            order by 2 desc";

            // For example, a group with 10 units at cost 2 at one location and 5 units at cost 3
            // at another gets qtde 15 and medium value 35. Sorting is by quantity only, so many
            // cheap units outrank a few costly ones.
            return autenticacaoData.ComandoSql(queryComando, parametrosSql);
        }

        #endregion ESTOQUE GRUPO

        #region ESTOQUE MARCA

        /// <summary>
        /// Stock quantity and value per brand, ordered by quantity descending. It uses the same
        /// grouping rule as the group view, applied to mar_nome.
        /// </summary>
        public IQueryable<EstoqueMarcaDTO> ListarEstoqueMarca(int codigoEmpresa, string locais, string filtroMarca, string filtroGrupo, string filtroSubgrupo)
        {
            var autenticacaoData = new RepositoryBase<EstoqueMarcaDTO>(new MelbeTroContext());

            List<object> parametrosSql = new List<object>();

            parametrosSql.Add(codigoEmpresa);

            string queryComando = @"WITH cte AS
                    (
                    select loc.loc_id as local_id, produto.pro_id, produto.pro_usagrade , produto.pro_codigo, produto.pro_descricao,produto.ump_id,produto.gru_id,grupo.gru_nome,subgrupo.sgp_nome,produto.mar_id,marca.mar_nome, 
	                    f_ultimocustoprodutoestoque(produto.pro_id, loc.loc_id, null, 1) AS vlr_custo_medio,
                        f_ultimocustoprodutoestoque(produto.pro_id, loc.loc_id, null, 2) AS vlr_custo_ultima_compra,
                        f_ultimocustoprodutoestoque(produto.pro_id, loc.loc_id, null, 5) AS vlr_custo_informado,
	                    f_qtdeestoque(produto.pro_id, loc.loc_id, null) as estoque 
                    from produto
                    left join marca on (marca.mar_id = produto.mar_id)
                    left join grupo on (grupo.gru_id = produto.gru_id)
                    left join subgrupo on (subgrupo.sgp_id = produto.sgp_id)
                    inner join lateral (select loc_id from local where emp_id = produto.emp_id and loc_ativo = true) as loc on true
                    where produto.emp_id = {0}";

            if (locais != null)
            {
                queryComando += " and loc.loc_id in (" + FiltrarIds(locais) + ")";
            }

            if (filtroMarca != null)
            {
                queryComando += " and marca.mar_id in (" + FiltrarIds(filtroMarca) + ")";
            }

            if (filtroGrupo != null)
            {
                queryComando += " and grupo.gru_id in (" + FiltrarIds(filtroGrupo) + ")";
            }

            if (filtroSubgrupo != null)
            {
                queryComando += " and subgrupo.sgp_id in (" + FiltrarIds(filtroSubgrupo) + ")";
            }

            queryComando += @")
            select COALESCE(upper(btrim(cte.mar_nome::text)), 'SEM INFORMAÇÃO'::text) as marca, 
 	            sum(cte.estoque) as qtde_saldo_final,
 	            sum(cte.estoque*cte.vlr_custo_medio) AS vlr_custo_medio,
                sum(cte.estoque*cte.vlr_custo_ultima_compra) AS vlr_custo_ultima_compra,
                sum(cte.estoque*cte.vlr_custo_informado) AS vlr_custo_informado
            from cte
            where estoque > 0
            group by cte.mar_nome
            order by 2 desc";

            // For example, brand rows of 40 and 25 units come back in that order whatever their
            // values, because column 2 is the summed quantity.
            return autenticacaoData.ComandoSql(queryComando, parametrosSql);
        }

        #endregion ESTOQUE MARCA

        #region ESTOQUE PRODUTO

        /// <summary>
        /// Stock quantity and value per product description across the selected locations, largest
        /// first. Products sharing a description are summed together.
        /// </summary>
        public IQueryable<EstoqueProdutoDTO> ListarEstoqueProduto(int codigoEmpresa, string locais, string filtroMarca, string filtroGrupo, string filtroSubgrupo)
        {
            var autenticacaoData = new RepositoryBase<EstoqueProdutoDTO>(new MelbeTroContext());

            List<object> parametrosSql = new List<object>();

            parametrosSql.Add(codigoEmpresa);

            string queryComando = @"WITH cte AS
                    (
                    select loc.loc_id as local_id, produto.pro_id, produto.pro_usagrade , produto.pro_codigo, produto.pro_descricao,produto.ump_id,produto.gru_id,grupo.gru_nome,subgrupo.sgp_nome,produto.mar_id,marca.mar_nome, 
	                    f_ultimocustoprodutoestoque(produto.pro_id, loc.loc_id, null, 1) AS vlr_custo_medio,
                        f_ultimocustoprodutoestoque(produto.pro_id, loc.loc_id, null, 2) AS vlr_custo_ultima_compra,
                        f_ultimocustoprodutoestoque(produto.pro_id, loc.loc_id, null, 5) AS vlr_custo_informado,
	                    f_qtdeestoque(produto.pro_id, loc.loc_id, null) as estoque 
                    from produto
                    left join marca on (marca.mar_id = produto.mar_id)
                    left join grupo on (grupo.gru_id = produto.gru_id)
                    left join subgrupo on (subgrupo.sgp_id = produto.sgp_id)
                    inner join lateral (select loc_id from local where emp_id = produto.emp_id and loc_ativo = true) as loc on true
                    where produto.emp_id = {0}";

            if (locais != null)
            {
                queryComando += " and loc.loc_id in (" + FiltrarIds(locais) + ")";
            }

            if (filtroMarca != null)
            {
                queryComando += " and marca.mar_id in (" + FiltrarIds(filtroMarca) + ")";
            }

            if (filtroGrupo != null)
            {
                queryComando += " and grupo.gru_id in (" + FiltrarIds(filtroGrupo) + ")";
            }

            if (filtroSubgrupo != null)
            {
                queryComando += " and subgrupo.sgp_id in (" + FiltrarIds(filtroSubgrupo) + ")";
            }

            // Unlike the group and brand views there is no COALESCE on the label, so products with
            // a null description give a row whose label is null. Grouping uses the raw
            // description, which is then shown trimmed and uppercased.
            queryComando += @")
            select upper(btrim(cte.pro_descricao::text)) as produto, 
 	            sum(cte.estoque) as qtde_saldo_final,
 	            sum(cte.estoque*cte.vlr_custo_medio) AS vlr_custo_medio,
                sum(cte.estoque*cte.vlr_custo_ultima_compra) AS vlr_custo_ultima_compra,
                sum(cte.estoque*cte.vlr_custo_informado) AS vlr_custo_informado
            from cte
            where estoque > 0
            group by cte.pro_descricao
            order by 2 desc";

            // For example, one product with 3 units at one location and 2 at another gives one row
            // of 5 units. Each part is valued at its own location's cost.
            return autenticacaoData.ComandoSql(queryComando, parametrosSql);
        }

        #endregion ESTOQUE PRODUTO

        #endregion DASHBOARD ESTOQUE

        #region DASHBOARD FINANCEIRO

        #region TOTAIS RECEITA DESPESA

        /// <summary>
        /// Income, expense and result for the period from current-account movements. Reversed
        /// movements, movements that are reversals, and movements flagged as not moving cash are
        /// all excluded. Always one row.
        /// </summary>
        public IQueryable<TotalizadoresReceitaDespesaDTO> ListarTotalizadoresRecDesp(int codigoEmpresa, string locais, DateTime? dataInicial, DateTime? dataFinal, string tipoConta)
        {
            var autenticacaoData = new RepositoryBase<TotalizadoresReceitaDespesaDTO>(new MelbeTroContext());

            List<object> parametrosSql = new List<object>();

            parametrosSql.Add(codigoEmpresa);
            parametrosSql.Add(dataInicial);
            parametrosSql.Add(dataFinal);

            // Income is value + interest − discount + fine on entries with entradasaida 2. Expense
            // uses the same formula on entradasaida 1, and any other value counts on neither side.
            // Example: income 100 + 5 − 10 + 2 = 97; expense 60 + 0 − 0 + 1 = 61; result 36.
            string queryComando = @"select x.vlr_total_receita,
    x.vlr_total_despesa,
    coalesce(x.vlr_total_receita - x.vlr_total_despesa,0) as vlr_resultado
from (select coalesce(sum(receitadespesa.vlr_receita) + sum(receitadespesa.vlr_juros_receita) - sum(receitadespesa.vlr_desconto_receita) + sum(receitadespesa.vlr_multa_receita),0) as vlr_total_receita,
	coalesce(sum(receitadespesa.vlr_despesa) + sum(receitadespesa.vlr_juros_despesa) - sum(receitadespesa.vlr_desconto_despesa) + sum(receitadespesa.vlr_multa_despesa),0) as vlr_total_despesa
from(
	SELECT CASE
            WHEN mcc.mcc_entradasaida = 2 THEN COALESCE(mcc.mcc_valor, 0::numeric)
            ELSE 0::numeric
        END AS vlr_receita,
        CASE
            WHEN mcc.mcc_entradasaida = 1 THEN COALESCE(mcc.mcc_valor, 0::numeric)
            ELSE 0::numeric
        END AS vlr_despesa,
        CASE
            WHEN mcc.mcc_entradasaida = 2 THEN COALESCE(mcc.mcc_valordesconto, 0::numeric)
            ELSE 0::numeric
        END AS vlr_desconto_receita,
        CASE
            WHEN mcc.mcc_entradasaida = 2 THEN COALESCE(mcc.mcc_valorjuros, 0::numeric)
            ELSE 0::numeric
        END AS vlr_juros_receita,
        CASE
            WHEN mcc.mcc_entradasaida = 2 THEN COALESCE(mcc.mcc_valormulta, 0::numeric)
            ELSE 0::numeric
        END AS vlr_multa_receita,
        CASE
            WHEN mcc.mcc_entradasaida = 1 THEN COALESCE(mcc.mcc_valordesconto, 0::numeric)
            ELSE 0::numeric
        END AS vlr_desconto_despesa,
        CASE
            WHEN mcc.mcc_entradasaida = 1 THEN COALESCE(mcc.mcc_valorjuros, 0::numeric)
            ELSE 0::numeric
        END AS vlr_juros_despesa,
        CASE
            WHEN mcc.mcc_entradasaida = 1 THEN COALESCE(mcc.mcc_valormulta, 0::numeric)
            ELSE 0::numeric
        END AS vlr_multa_despesa
   FROM movimentocontacorrente mcc
     JOIN local loc ON mcc.loc_id = loc.loc_id
     JOIN empresa emp ON loc.emp_id = emp.emp_id
     LEFT JOIN pessoa pes ON mcc.pes_id = pes.pes_id
     LEFT JOIN contacorrente ctc ON mcc.ctc_id = ctc.ctc_id
     LEFT JOIN tipocontacorrente tcc ON ctc.tcc_id = tcc.tcc_id
     LEFT JOIN contagerencial ctg ON mcc.ctg_id = ctg.ctg_id
     LEFT JOIN categoriacontagerencial ctcg ON ctg.ctc_id = ctcg.ctc_id
  WHERE mcc.mcc_naomovimentacaixa = false and mcc.mcc_movimentoestornado is null and mcc.mcc_estornado = false
  and emp.emp_id = {0}";

            // Movement timestamps are cut to the day, so both end days are included whole.
            if (dataInicial != null)
            {
                queryComando += " and cast(mcc.mcc_datahora as date) >= cast({1} as date)";
            }

            if (dataFinal != null)
            {
                queryComando += " and cast(mcc.mcc_datahora as date) <= cast({2} as date)";
            }

            if (locais != null)
            {
                // This filters on the movement's own location. A listed location of another
                // company matches nothing, since emp.emp_id = {0} also applies.
                queryComando += " and loc.loc_id in (" + FiltrarIds(locais) + ")";
            }

            // tipoConta is filtered on the left-joined account type. When given, movements with no
            // account or no type are left out, because a null fails IN.
            if (tipoConta != null)
            {
                queryComando += " and tcc.tcc_tipoconta in (" + FiltrarIds(tipoConta) + ")";
            }

            // This closes the movement subquery and the totals layer. The outer x layer derives
            // vlr_resultado from the two coalesced totals, so the row carries no nulls. For
            // example, income of 250 and expense of 300 give a result of −50.
            queryComando += ") as receitadespesa) as x";

            return autenticacaoData.ComandoSql(queryComando, parametrosSql);
        }

        #endregion TOTAIS RECEITA DESPESA

        #region RECEITA DESPESA DIARIO

        /// <summary>
        /// Same totals as ListarTotalizadoresRecDesp, broken down per calendar day and ordered by
        /// day. Days with no movements produce no row.
        /// </summary>
        public IQueryable<ReceitaDespesaPeriodoDTO> ListarRecDespDiaria(int codigoEmpresa, string locais, DateTime? dataInicial, DateTime? dataFinal, string tipoConta)
        {
            var autenticacaoData = new RepositoryBase<ReceitaDespesaPeriodoDTO>(new MelbeTroContext());

            List<object> parametrosSql = new List<object>();

            parametrosSql.Add(codigoEmpresa);
            parametrosSql.Add(dataInicial);
            parametrosSql.Add(dataFinal);

            // The middle layer cuts each movement timestamp to its day and sums per day, and the
            // outer layer only adds the result. The cash and reversal conditions match the totals
            // query, so with the same filters the daily rows add up to those totals.
            string queryComando = @"select x.data, 
    x.vlr_total_receita,
    x.vlr_total_despesa,
    coalesce(x.vlr_total_receita - x.vlr_total_despesa,0) as vlr_resultado 
from (select receitadespesa.data_inclusao::TIMESTAMP::DATE as data,
	coalesce(sum(receitadespesa.vlr_receita) + sum(receitadespesa.vlr_juros_receita) - sum(receitadespesa.vlr_desconto_receita) + sum(receitadespesa.vlr_multa_receita),0) as vlr_total_receita,
	coalesce(sum(receitadespesa.vlr_despesa) + sum(receitadespesa.vlr_juros_despesa) - sum(receitadespesa.vlr_desconto_despesa) + sum(receitadespesa.vlr_multa_despesa),0) as vlr_total_despesa
from(
	SELECT mcc.mcc_datahora AS data_inclusao,
		CASE
            WHEN mcc.mcc_entradasaida = 2 THEN COALESCE(mcc.mcc_valor, 0::numeric)
            ELSE 0::numeric
        END AS vlr_receita,
        CASE
            WHEN mcc.mcc_entradasaida = 1 THEN COALESCE(mcc.mcc_valor, 0::numeric)
            ELSE 0::numeric
        END AS vlr_despesa,
        CASE
            WHEN mcc.mcc_entradasaida = 2 THEN COALESCE(mcc.mcc_valordesconto, 0::numeric)
            ELSE 0::numeric
        END AS vlr_desconto_receita,
        CASE
            WHEN mcc.mcc_entradasaida = 2 THEN COALESCE(mcc.mcc_valorjuros, 0::numeric)
            ELSE 0::numeric
        END AS vlr_juros_receita,
        CASE
            WHEN mcc.mcc_entradasaida = 2 THEN COALESCE(mcc.mcc_valormulta, 0::numeric)
            ELSE 0::numeric
        END AS vlr_multa_receita,
        CASE
            WHEN mcc.mcc_entradasaida = 1 THEN COALESCE(mcc.mcc_valordesconto, 0::numeric)
            ELSE 0::numeric
        END AS vlr_desconto_despesa,
        CASE
            WHEN mcc.mcc_entradasaida = 1 THEN COALESCE(mcc.mcc_valorjuros, 0::numeric)
            ELSE 0::numeric
        END AS vlr_juros_despesa,
        CASE
            WHEN mcc.mcc_entradasaida = 1 THEN COALESCE(mcc.mcc_valormulta, 0::numeric)
            ELSE 0::numeric
        END AS vlr_multa_despesa
   FROM movimentocontacorrente mcc
     JOIN local loc ON mcc.loc_id = loc.loc_id
     JOIN empresa emp ON loc.emp_id = emp.emp_id
     LEFT JOIN pessoa pes ON mcc.pes_id = pes.pes_id
     LEFT JOIN contacorrente ctc ON mcc.ctc_id = ctc.ctc_id
     LEFT JOIN tipocontacorrente tcc ON ctc.tcc_id = tcc.tcc_id
     LEFT JOIN contagerencial ctg ON mcc.ctg_id = ctg.ctg_id
     LEFT JOIN categoriacontagerencial ctcg ON ctg.ctc_id = ctcg.ctc_id
  WHERE mcc.mcc_naomovimentacaixa = false and mcc.mcc_movimentoestornado is null and mcc.mcc_estornado = false
  and emp.emp_id = {0}";

            if (dataInicial != null)
            {
                queryComando += " and cast(mcc.mcc_datahora as date) >= cast({1} as date)";
            }

            if (dataFinal != null)
            {
                queryComando += " and cast(mcc.mcc_datahora as date) <= cast({2} as date)";
            }

            if (locais != null)
            {
                queryComando += " and loc.loc_id in (" + FiltrarIds(locais) + ")";
            }

            if (tipoConta != null)
            {
                queryComando += " and tcc.tcc_tipoconta in (" + FiltrarIds(tipoConta) + ")";
            }

            // The outer select adds the result column. Order 1 is the date column of the outer
            // select.
            queryComando += @") as receitadespesa
	group by 1) as x
	order by 1";

            // For example, a day with income of 120 and expense of 70 gives a row of 120, 70 and
            // 50 for that day.
            return autenticacaoData.ComandoSql(queryComando, parametrosSql);
        }

        #endregion RECEITA DESPESA DIARIO

        #region TIPO CONTA

        /// <summary>
        /// Result per account type. tcc_tipoconta 1 shows as "CAIXA DA EMPRESA", 2 as "CONTA
        /// BANCÁRIA", and anything else, including no account, as "SEM INFORMAÇÃO". Ordered by
        /// result descending.
        /// </summary>
        public IQueryable<ResultadoTipoContaDTO> ListarResultadoTipoConta(int codigoEmpresa, string locais, DateTime? dataInicial, DateTime? dataFinal, string tipoConta)
        {
            var autenticacaoData = new RepositoryBase<ResultadoTipoContaDTO>(new MelbeTroContext());

            List<object> parametrosSql = new List<object>();

            parametrosSql.Add(codigoEmpresa);
            parametrosSql.Add(dataInicial);
            parametrosSql.Add(dataFinal);

            // The tipoConta filter applies to the numeric tcc_tipoconta column, while grouping
            // uses the text label built from it. The numbers passed in must be the codes, not the
            // labels.
            string queryComando = @"select x.tipo_conta,
	    coalesce(x.vlr_total_receita - x.vlr_total_despesa,0) as vlr_resultado 
from (select receitadespesa.tcc_tipoconta as tipo_conta,
	coalesce(sum(receitadespesa.vlr_receita) + sum(receitadespesa.vlr_juros_receita) - sum(receitadespesa.vlr_desconto_receita) + sum(receitadespesa.vlr_multa_receita),0) as vlr_total_receita,
	coalesce(sum(receitadespesa.vlr_despesa) + sum(receitadespesa.vlr_juros_despesa) - sum(receitadespesa.vlr_desconto_despesa) + sum(receitadespesa.vlr_multa_despesa),0) as vlr_total_despesa
from(
	SELECT CASE tcc.tcc_tipoconta
            WHEN 1 THEN 'CAIXA DA EMPRESA'::text
            WHEN 2 THEN 'CONTA BANCÁRIA'::text
            ELSE 'SEM INFORMAÇÃO'::text
        END AS tcc_tipoconta,
		CASE
            WHEN mcc.mcc_entradasaida = 2 THEN COALESCE(mcc.mcc_valor, 0::numeric)
            ELSE 0::numeric
        END AS vlr_receita,
        CASE
            WHEN mcc.mcc_entradasaida = 1 THEN COALESCE(mcc.mcc_valor, 0::numeric)
            ELSE 0::numeric
        END AS vlr_despesa,
        CASE
            WHEN mcc.mcc_entradasaida = 2 THEN COALESCE(mcc.mcc_valordesconto, 0::numeric)
            ELSE 0::numeric
        END AS vlr_desconto_receita,
        CASE
            WHEN mcc.mcc_entradasaida = 2 THEN COALESCE(mcc.mcc_valorjuros, 0::numeric)
            ELSE 0::numeric
        END AS vlr_juros_receita,
        CASE
            WHEN mcc.mcc_entradasaida = 2 THEN COALESCE(mcc.mcc_valormulta, 0::numeric)
            ELSE 0::numeric
        END AS vlr_multa_receita,
        CASE
            WHEN mcc.mcc_entradasaida = 1 THEN COALESCE(mcc.mcc_valordesconto, 0::numeric)
            ELSE 0::numeric
        END AS vlr_desconto_despesa,
        CASE
            WHEN mcc.mcc_entradasaida = 1 THEN COALESCE(mcc.mcc_valorjuros, 0::numeric)
            ELSE 0::numeric
        END AS vlr_juros_despesa,
        CASE
            WHEN mcc.mcc_entradasaida = 1 THEN COALESCE(mcc.mcc_valormulta, 0::numeric)
            ELSE 0::numeric
        END AS vlr_multa_despesa
   FROM movimentocontacorrente mcc
     JOIN local loc ON mcc.loc_id = loc.loc_id
     JOIN empresa emp ON loc.emp_id = emp.emp_id
     LEFT JOIN pessoa pes ON mcc.pes_id = pes.pes_id
     LEFT JOIN contacorrente ctc ON mcc.ctc_id = ctc.ctc_id
     LEFT JOIN tipocontacorrente tcc ON ctc.tcc_id = tcc.tcc_id
     LEFT JOIN contagerencial ctg ON mcc.ctg_id = ctg.ctg_id
     LEFT JOIN categoriacontagerencial ctcg ON ctg.ctc_id = ctcg.ctc_id
  WHERE mcc.mcc_naomovimentacaixa = false and mcc.mcc_movimentoestornado is null and mcc.mcc_estornado = false
  and emp.emp_id = {0}";

            if (dataInicial != null)
            {
                queryComando += " and cast(mcc.mcc_datahora as date) >= cast({1} as date)";
            }

            if (dataFinal != null)
            {
                queryComando += " and cast(mcc.mcc_datahora as date) <= cast({2} as date)";
            }

            if (locais != null)
            {
                queryComando += " and loc.loc_id in (" + FiltrarIds(locais) + ")";
            }

            if (tipoConta != null)
            {
                queryComando += " and tcc.tcc_tipoconta in (" + FiltrarIds(tipoConta) + ")";
            }

            // Rows are grouped by the label and sorted by vlr_resultado, column 2, highest first.
            // Only the label and the result are returned; the income and expense totals stay
            // inside x. For example, CAIXA DA EMPRESA with income 300 and expense 100 gives 200.
            queryComando += @") as receitadespesa
	group by 1) as x
	order by 2 desc";

            return autenticacaoData.ComandoSql(queryComando, parametrosSql);
        }

        #endregion TIPO CONTA

        #region CATEGORIA

        /// <summary>
        /// Income, expense and result per uppercased management-account category. Movements with no
        /// account or no category group under "SEM INFORMAÇÃO". Ordered by result, column 4,
        /// descending.
        /// </summary>
        public IQueryable<ResultadoCategoriaDTO> ListarResultadoCategoria(int codigoEmpresa, string locais, DateTime? dataInicial, DateTime? dataFinal, string tipoConta)
        {
            var autenticacaoData = new RepositoryBase<ResultadoCategoriaDTO>(new MelbeTroContext());

            List<object> parametrosSql = new List<object>();

            parametrosSql.Add(codigoEmpresa);
            parametrosSql.Add(dataInicial);
            parametrosSql.Add(dataFinal);

            // The category is reached through the movement's management account: mcc.ctg_id leads
            // to contagerencial, and its ctc_id leads to categoriacontagerencial. The
            // contacorrente and tipocontacorrente joins serve only the tipoConta filter. Category
            // text is uppercased but not trimmed.
            string queryComando = @"select x.categoria_conta_gerencial,
        x.vlr_total_receita,
        x.vlr_total_despesa,
	    coalesce(x.vlr_total_receita - x.vlr_total_despesa,0) as vlr_resultado 
from (select receitadespesa.cat_contagerencial as categoria_conta_gerencial,
	coalesce(sum(receitadespesa.vlr_receita) + sum(receitadespesa.vlr_juros_receita) - sum(receitadespesa.vlr_desconto_receita) + sum(receitadespesa.vlr_multa_receita),0) as vlr_total_receita,
	coalesce(sum(receitadespesa.vlr_despesa) + sum(receitadespesa.vlr_juros_despesa) - sum(receitadespesa.vlr_desconto_despesa) + sum(receitadespesa.vlr_multa_despesa),0) as vlr_total_despesa
from(
	SELECT COALESCE(upper(ctcg.ctc_descricao::text), 'SEM INFORMAÇÃO'::text) AS cat_contagerencial,
		CASE
            WHEN mcc.mcc_entradasaida = 2 THEN COALESCE(mcc.mcc_valor, 0::numeric)
            ELSE 0::numeric
        END AS vlr_receita,
        CASE
            WHEN mcc.mcc_entradasaida = 1 THEN COALESCE(mcc.mcc_valor, 0::numeric)
            ELSE 0::numeric
        END AS vlr_despesa,
        CASE
            WHEN mcc.mcc_entradasaida = 2 THEN COALESCE(mcc.mcc_valordesconto, 0::numeric)
            ELSE 0::numeric
        END AS vlr_desconto_receita,
        CASE
            WHEN mcc.mcc_entradasaida = 2 THEN COALESCE(mcc.mcc_valorjuros, 0::numeric)
            ELSE 0::numeric
        END AS vlr_juros_receita,
        CASE
            WHEN mcc.mcc_entradasaida = 2 THEN COALESCE(mcc.mcc_valormulta, 0::numeric)
            ELSE 0::numeric
        END AS vlr_multa_receita,
        CASE
            WHEN mcc.mcc_entradasaida = 1 THEN COALESCE(mcc.mcc_valordesconto, 0::numeric)
            ELSE 0::numeric
        END AS vlr_desconto_despesa,
        CASE
            WHEN mcc.mcc_entradasaida = 1 THEN COALESCE(mcc.mcc_valorjuros, 0::numeric)
            ELSE 0::numeric
        END AS vlr_juros_despesa,
        CASE
            WHEN mcc.mcc_entradasaida = 1 THEN COALESCE(mcc.mcc_valormulta, 0::numeric)
            ELSE 0::numeric
        END AS vlr_multa_despesa
   FROM movimentocontacorrente mcc
     JOIN local loc ON mcc.loc_id = loc.loc_id
     JOIN empresa emp ON loc.emp_id = emp.emp_id
     LEFT JOIN pessoa pes ON mcc.pes_id = pes.pes_id
     LEFT JOIN contacorrente ctc ON mcc.ctc_id = ctc.ctc_id
     LEFT JOIN tipocontacorrente tcc ON ctc.tcc_id = tcc.tcc_id
     LEFT JOIN contagerencial ctg ON mcc.ctg_id = ctg.ctg_id
     LEFT JOIN categoriacontagerencial ctcg ON ctg.ctc_id = ctcg.ctc_id
  WHERE mcc.mcc_naomovimentacaixa = false and mcc.mcc_movimentoestornado is null and mcc.mcc_estornado = false
  and emp.emp_id = {0}";

            if (dataInicial != null)
            {
                queryComando += " and cast(mcc.mcc_datahora as date) >= cast({1} as date)";
            }

            if (dataFinal != null)
            {
                queryComando += " and cast(mcc.mcc_datahora as date) <= cast({2} as date)";
            }

            if (locais != null)
            {
                queryComando += " and loc.loc_id in (" + FiltrarIds(locais) + ")";
            }

            if (tipoConta != null)
            {
                queryComando += " and tcc.tcc_tipoconta in (" + FiltrarIds(tipoConta) + ")";
            }

            // For example, a category with income 500 and expense 650 gets a result of −150 and
            // sorts below every category with a positive result.
            queryComando += @") as receitadespesa
	group by 1) as x
	order by 4 desc";

            return autenticacaoData.ComandoSql(queryComando, parametrosSql);
        }

        #endregion CATEGORIA

        #region CONTA GERENCIAL

        /// <summary>
        /// Income, expense and result per uppercased management-account description, ordered by
        /// result descending. Accounts with equal descriptions merge into one row.
        /// </summary>
        public IQueryable<ResultadoContaGerencialDTO> ListarResultadoContaGerencial(int codigoEmpresa, string locais, DateTime? dataInicial, DateTime? dataFinal, string tipoConta)
        {
            var autenticacaoData = new RepositoryBase<ResultadoContaGerencialDTO>(new MelbeTroContext());

            List<object> parametrosSql = new List<object>();

            parametrosSql.Add(codigoEmpresa);
            parametrosSql.Add(dataInicial);
            parametrosSql.Add(dataFinal);

            // The label is the management account's own description, uppercased but not trimmed.
            // Movements with no management account fall under SEM INFORMAÇÃO. The category join
            // adds no columns here.
            string queryComando = @"select x.conta_gerencial,
        x.vlr_total_receita,
        x.vlr_total_despesa,
	    coalesce(x.vlr_total_receita - x.vlr_total_despesa,0) as vlr_resultado 
from (select receitadespesa.ctg_descricao as conta_gerencial,
	coalesce(sum(receitadespesa.vlr_receita) + sum(receitadespesa.vlr_juros_receita) - sum(receitadespesa.vlr_desconto_receita) + sum(receitadespesa.vlr_multa_receita),0) as vlr_total_receita,
	coalesce(sum(receitadespesa.vlr_despesa) + sum(receitadespesa.vlr_juros_despesa) - sum(receitadespesa.vlr_desconto_despesa) + sum(receitadespesa.vlr_multa_despesa),0) as vlr_total_despesa
from(
	SELECT COALESCE(upper(ctg.ctg_descricao::text), 'SEM INFORMAÇÃO'::text) AS ctg_descricao,
		CASE
            WHEN mcc.mcc_entradasaida = 2 THEN COALESCE(mcc.mcc_valor, 0::numeric)
            ELSE 0::numeric
        END AS vlr_receita,
        CASE
            WHEN mcc.mcc_entradasaida = 1 THEN COALESCE(mcc.mcc_valor, 0::numeric)
            ELSE 0::numeric
        END AS vlr_despesa,
        CASE
            WHEN mcc.mcc_entradasaida = 2 THEN COALESCE(mcc.mcc_valordesconto, 0::numeric)
            ELSE 0::numeric
        END AS vlr_desconto_receita,
        CASE
            WHEN mcc.mcc_entradasaida = 2 THEN COALESCE(mcc.mcc_valorjuros, 0::numeric)
            ELSE 0::numeric
        END AS vlr_juros_receita,
        CASE
            WHEN mcc.mcc_entradasaida = 2 THEN COALESCE(mcc.mcc_valormulta, 0::numeric)
            ELSE 0::numeric
        END AS vlr_multa_receita,
        CASE
            WHEN mcc.mcc_entradasaida = 1 THEN COALESCE(mcc.mcc_valordesconto, 0::numeric)
            ELSE 0::numeric
        END AS vlr_desconto_despesa,
        CASE
            WHEN mcc.mcc_entradasaida = 1 THEN COALESCE(mcc.mcc_valorjuros, 0::numeric)
            ELSE 0::numeric
        END AS vlr_juros_despesa,
        CASE
            WHEN mcc.mcc_entradasaida = 1 THEN COALESCE(mcc.mcc_valormulta, 0::numeric)
            ELSE 0::numeric
        END AS vlr_multa_despesa
   FROM movimentocontacorrente mcc
     JOIN local loc ON mcc.loc_id = loc.loc_id
     JOIN empresa emp ON loc.emp_id = emp.emp_id
     LEFT JOIN pessoa pes ON mcc.pes_id = pes.pes_id
     LEFT JOIN contacorrente ctc ON mcc.ctc_id = ctc.ctc_id
     LEFT JOIN tipocontacorrente tcc ON ctc.tcc_id = tcc.tcc_id
     LEFT JOIN contagerencial ctg ON mcc.ctg_id = ctg.ctg_id
     LEFT JOIN categoriacontagerencial ctcg ON ctg.ctc_id = ctcg.ctc_id
  WHERE mcc.mcc_naomovimentacaixa = false and mcc.mcc_movimentoestornado is null and mcc.mcc_estornado = false
  and emp.emp_id = {0}";

            if (dataInicial != null)
            {
                queryComando += " and cast(mcc.mcc_datahora as date) >= cast({1} as date)";
            }

            if (dataFinal != null)
            {
                queryComando += " and cast(mcc.mcc_datahora as date) <= cast({2} as date)";
            }

            if (locais != null)
            {
                queryComando += " and loc.loc_id in (" + FiltrarIds(locais) + ")";
            }

            if (tipoConta != null)
            {
                queryComando += " and tcc.tcc_tipoconta in (" + FiltrarIds(tipoConta) + ")";
            }

            // Rows are sorted by column 4, vlr_resultado. For example, an account with income 0
            // and expense 80 gives 0, 80 and −80.
            queryComando += @") as receitadespesa
	group by 1) as x 
	order by 4 desc";

            return autenticacaoData.ComandoSql(queryComando, parametrosSql);
        }

        #endregion CONTA GERENCIAL

        #region RECEITA DESPESA ANUAL

        /// <summary>
        /// Income, expense and result per month, keyed by a 'YYYY-MM' string.
        /// </summary>
        public IQueryable<ReceitaDespesaPeriodoDTO> ListarRecDespAnual(int codigoEmpresa, string locais, DateTime? dataInicial, DateTime? dataFinal, string tipoConta)
        {
            var autenticacaoData = new RepositoryBase<ReceitaDespesaPeriodoDTO>(new MelbeTroContext());

            List<object> parametrosSql = new List<object>();

            parametrosSql.Add(codigoEmpresa);
            parametrosSql.Add(dataInicial);
            parametrosSql.Add(dataFinal);

            // This query has no outer layer, so vlr_resultado is written as one expression over
            // the eight sums. For example, income of 200 + 10 − 20 + 5 = 195 and expense of 80 + 4
            // − 6 + 2 = 80 give 200 + 10 − 20 + 5 − 80 − 4 + 6 − 2 = 115.
            string queryComando = @"select receitadespesa.anomes_inclusao as periodo,
	coalesce(sum(receitadespesa.vlr_receita) + sum(receitadespesa.vlr_juros_receita) - sum(receitadespesa.vlr_desconto_receita) + sum(receitadespesa.vlr_multa_receita),0) as vlr_total_receita,
	coalesce(sum(receitadespesa.vlr_despesa) + sum(receitadespesa.vlr_juros_despesa) - sum(receitadespesa.vlr_desconto_despesa) + sum(receitadespesa.vlr_multa_despesa),0) as vlr_total_despesa,
	coalesce(sum(receitadespesa.vlr_receita) + sum(receitadespesa.vlr_juros_receita) - sum(receitadespesa.vlr_desconto_receita) + sum(receitadespesa.vlr_multa_receita) - sum(receitadespesa.vlr_despesa) - sum(receitadespesa.vlr_juros_despesa) + sum(receitadespesa.vlr_desconto_despesa) - sum(receitadespesa.vlr_multa_despesa),0) as vlr_resultado
from(
	SELECT to_char(mcc.mcc_datahora, 'YYYY-MM'::text) AS anomes_inclusao,
		CASE
            WHEN mcc.mcc_entradasaida = 2 THEN COALESCE(mcc.mcc_valor, 0::numeric)
            ELSE 0::numeric
        END AS vlr_receita,
        CASE
            WHEN mcc.mcc_entradasaida = 1 THEN COALESCE(mcc.mcc_valor, 0::numeric)
            ELSE 0::numeric
        END AS vlr_despesa,
        CASE
            WHEN mcc.mcc_entradasaida = 2 THEN COALESCE(mcc.mcc_valordesconto, 0::numeric)
            ELSE 0::numeric
        END AS vlr_desconto_receita,
        CASE
            WHEN mcc.mcc_entradasaida = 2 THEN COALESCE(mcc.mcc_valorjuros, 0::numeric)
            ELSE 0::numeric
        END AS vlr_juros_receita,
        CASE
            WHEN mcc.mcc_entradasaida = 2 THEN COALESCE(mcc.mcc_valormulta, 0::numeric)
            ELSE 0::numeric
        END AS vlr_multa_receita,
        CASE
            WHEN mcc.mcc_entradasaida = 1 THEN COALESCE(mcc.mcc_valordesconto, 0::numeric)
            ELSE 0::numeric
        END AS vlr_desconto_despesa,
        CASE
            WHEN mcc.mcc_entradasaida = 1 THEN COALESCE(mcc.mcc_valorjuros, 0::numeric)
            ELSE 0::numeric
        END AS vlr_juros_despesa,
        CASE
            WHEN mcc.mcc_entradasaida = 1 THEN COALESCE(mcc.mcc_valormulta, 0::numeric)
            ELSE 0::numeric
        END AS vlr_multa_despesa
   FROM movimentocontacorrente mcc
     JOIN local loc ON mcc.loc_id = loc.loc_id
     JOIN empresa emp ON loc.emp_id = emp.emp_id
     LEFT JOIN pessoa pes ON mcc.pes_id = pes.pes_id
     LEFT JOIN contacorrente ctc ON mcc.ctc_id = ctc.ctc_id
     LEFT JOIN tipocontacorrente tcc ON ctc.tcc_id = tcc.tcc_id
     LEFT JOIN contagerencial ctg ON mcc.ctg_id = ctg.ctg_id
     LEFT JOIN categoriacontagerencial ctcg ON ctg.ctc_id = ctcg.ctc_id
  WHERE mcc.mcc_naomovimentacaixa = false and mcc.mcc_movimentoestornado is null and mcc.mcc_estornado = false
  and emp.emp_id = {0}";

            if (dataInicial != null)
            {
                // The bounds work on whole days while grouping is by month, so a period starting
                // mid-month gives a first month that covers only part of it.
                queryComando += " and cast(mcc.mcc_datahora as date) >= cast({1} as date)";
            }

            if (dataFinal != null)
            {
                queryComando += " and cast(mcc.mcc_datahora as date) <= cast({2} as date)";
            }

            if (locais != null)
            {
                queryComando += " and loc.loc_id in (" + FiltrarIds(locais) + ")";
            }

            if (tipoConta != null)
            {
                queryComando += " and tcc.tcc_tipoconta in (" + FiltrarIds(tipoConta) + ")";
            }

            // The \t is only a separator before GROUP BY. There is no ORDER BY, so month order is
            // left to the database, even though 'YYYY-MM' strings would sort in calendar order.
            queryComando += ") as receitadespesa\tgroup by 1";

            // There is one row per 'YYYY-MM' that has movements. Months with no movements produce
            // no row.
            return autenticacaoData.ComandoSql(queryComando, parametrosSql);
        }

        #endregion RECEITA DESPESA ANUAL

        #endregion DASHBOARD FINANCEIRO
    }
}
