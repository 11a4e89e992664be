/*
 * Produces three cash-flow report queries as SQL text, with positional placeholders left for the
 * caller to fill: {0} and {1} bound the date range, {2} selects the company through Local.emp_id
 * and, where used, {3} selects the site through Local.loc_id. Each query unions four aggregated
 * branches: receivable installments, payable installments, inflow movements and outflow movements.
 * Each branch puts its total in its own value column and zero in the other three. An outer query
 * then sums those columns per group, so one output row carries all four totals. The methods differ
 * in their grouping level and in whether the site filter applies.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Migrations;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Services;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;


namespace MelbeTro.Application
{
    public partial class FluxoCaixaAppService : IFluxoCaixaAppService
    {
        /// <summary>
        /// Builds the monthly per-account cash-flow query for one company and one site. Placeholder
        /// {0} is the first date of the period, {1} the last, {2} the company (Local.emp_id) and
        /// {3} the site (Local.loc_id). The period dates are echoed into every row as DataInicial
        /// and DataFinal. Each output row is one management account within its category. It carries
        /// four totals: expected receivables, expected payables, actual inflows and actual
        /// outflows.
        /// {7} and {8} are the whole report's range: a counter-entry whose original lies in it is left out.
        /// </summary>
        public string BuscaFluxoCaixaMensalLocalAnalitico(List<object> parametros)
        {
            // UNION removes duplicate rows. Rows from different branches differ in which value
            // column is filled, so only all-zero rows can collapse, and the totals are unchanged.
            // Example: account 10 with receivable installments of 300 and 200 and one inflow of
            // 400 yields branch rows (500,0,0,0) and (0,0,400,0), which the outer grouping sums to
            // (500,0,400,0). Installments are dated by due date and movements by timestamp cast to
            // date. Between is inclusive, so the last day counts. The realized amount is value
            // plus interest plus fine minus discount, with each null taken as 0: 100+5+0-10 gives
            // 95.
            string sql =
                @"select CodigoEmpresa, CodigoLocal, cast(DataInicial as text) as DataInicial, cast(DataFinal as text) as DataFinal, CodigoContaGerencial, DescricaoContaGerencial,
					CodigoCategoria, DescricaoCategoria, ReceitaDespesaCategoria,
                    sum(Valor_ProvisaoReceber) as Valor_ProvisaoReceber,
                    sum(Valor_ProvisaoPagar) as Valor_ProvisaoPagar, 
                    sum(Valor_RealizadoEntrada) as Valor_RealizadoEntrada, 
                    sum(Valor_RealizadoSaida) as Valor_RealizadoSaida 
                    from (select Local.emp_id as CodigoEmpresa, ContaPagarReceber.loc_id as CodigoLocal, {0} as DataInicial, {1} as DataFinal, 
                    ContaPagarReceber.ctg_id as CodigoContaGerencial,
  					ContaGerencial.ctg_descricao as DescricaoContaGerencial, CategoriaContaGerencial.ctc_id as CodigoCategoria, 
					CategoriaContaGerencial.ctc_descricao as DescricaoCategoria, CategoriaContaGerencial.ctc_receitadespesa as ReceitaDespesaCategoria,  					     
                    sum(prc_valor) as Valor_ProvisaoReceber, 
                    sum(0) as Valor_ProvisaoPagar, 
                    sum(0) as Valor_RealizadoEntrada, 
                    sum(0) as Valor_RealizadoSaida 
                    from ContaPagarReceber 
                    inner join Parcela on (ContaPagarReceber.cpr_id = Parcela.cpr_id) 
                    inner join Local on (ContaPagarReceber.loc_id = Local.loc_id) 
                    inner join ContaGerencial on (ContaPagarReceber.ctg_id = ContaGerencial.ctg_id)
                    inner join CategoriaContaGerencial on(ContaGerencial.ctc_id = CategoriaContaGerencial.ctc_id)
                    where Local.emp_id = {2} and Local.loc_id = {3} and ContaPagarReceber.cpr_pagarreceber = 1 
                    and cast(Parcela.prc_datavencimento as date) between  {0} and {1}
                    and Parcela.prc_estornado = false and ContaPagarReceber.cpr_estornado = false 
                    group by Local.emp_id, ContaPagarReceber.loc_id, ContaPagarReceber.ctg_id, ContaGerencial.ctg_descricao,
                    CategoriaContaGerencial.ctc_id, CategoriaContaGerencial.ctc_descricao, CategoriaContaGerencial.ctc_receitadespesa 

                    UNION

                    select Local.emp_id as CodigoEmpresa, ContaPagarReceber.loc_id as CodigoLocal, {0} as DataInicial, {1} as DataFinal, 
                    ContaPagarReceber.ctg_id as CodigoContaGerencial,
					ContaGerencial.ctg_descricao as DescricaoContaGerencial, CategoriaContaGerencial.ctc_id as CodigoCategoria,
					CategoriaContaGerencial.ctc_descricao as DescricaoCategoria,
					CategoriaContaGerencial.ctc_receitadespesa as ReceitaDespesaCategoria,
                    sum(0) as Valor_ProvisaoReceber, 
                    sum(prc_valor) as  Valor_ProvisaoPagar, 
                    sum(0) as Valor_RealizadoEntrada, 
                    sum(0) as Valor_RealizadoSaida 
                    from ContaPagarReceber 
                    inner join Parcela on (ContaPagarReceber.cpr_id = Parcela.cpr_id) 
                    inner join Local on (ContaPagarReceber.loc_id = Local.loc_id) 
                    inner join ContaGerencial on (ContaPagarReceber.ctg_id = ContaGerencial.ctg_id)
                    inner join CategoriaContaGerencial on (ContaGerencial.ctc_id = CategoriaContaGerencial.ctc_id)
                    where Local.emp_id = {2} and Local.loc_id = {3} and ContaPagarReceber.cpr_pagarreceber=0 
                    and cast(Parcela.prc_datavencimento as date) between  {0} and {1}
                    and Parcela.prc_estornado = false and ContaPagarReceber.cpr_estornado = false 
                    group by Local.emp_id, ContaPagarReceber.loc_id, ContaPagarReceber.ctg_id, ContaGerencial.ctg_descricao,
                    CategoriaContaGerencial.ctc_id, CategoriaContaGerencial.ctc_descricao, CategoriaContaGerencial.ctc_receitadespesa
 	

                    UNION

                    select Local.emp_id as CodigoEmpresa, MovimentoContaCorrente.loc_id as CodigoLocal, {0} as DataInicial, {1} as DataFinal, 
                    MovimentoContaCorrente.ctg_id as CodigoContaGerencial, 
					     ContaGerencial.ctg_descricao as DescricaoContaGerencial, CategoriaContaGerencial.ctc_id as CodigoCategoria, 
						  CategoriaContaGerencial.ctc_descricao as DescricaoCategoria, 
						  CategoriaContaGerencial.ctc_receitadespesa as ReceitaDespesaCategoria,  	
                    sum(0) as Valor_ProvisaoReceber, 
                    sum(0) as Valor_ProvisaoPagar, 
                    sum(coalesce(mcc_valor,0)+coalesce(mcc_valorjuros,0)+coalesce(mcc_valormulta,0)-coalesce(mcc_valordesconto,0)) as Valor_RealizadoEntrada, 
                    sum(0) as Valor_RealizadoSaida 
                    from MovimentoContaCorrente 
                    inner join Local on (MovimentoContaCorrente.loc_id = Local.loc_id) 
                    inner join ContaGerencial on (MovimentoContaCorrente.ctg_id = ContaGerencial.ctg_id)
                    inner join CategoriaContaGerencial on (ContaGerencial.ctc_id = CategoriaContaGerencial.ctc_id)
                    where Local.emp_id = {2} and Local.loc_id = {3} and MovimentoContaCorrente.mcc_entradasaida = 2 
                    and cast(MovimentoContaCorrente.mcc_dataHora as date) between  {0} and {1}
                    and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and cast(orig.mcc_dataHora as date) between {7} and {8}) 
                    group by Local.emp_id, MovimentoContaCorrente.loc_id, MovimentoContaCorrente.ctg_id, ContaGerencial.ctg_descricao,
                    CategoriaContaGerencial.ctc_id, CategoriaContaGerencial.ctc_descricao, CategoriaContaGerencial.ctc_receitadespesa

                    UNION 

                    select Local.emp_id as CodigoEmpresa, MovimentoContaCorrente.loc_id as CodigoLocal, {0} as DataInicial, {1} as DataFinal, 
                    MovimentoContaCorrente.ctg_id as CodigoContaGerencial, 
				    ContaGerencial.ctg_descricao as DescricaoContaGerencial, CategoriaContaGerencial.ctc_id as CodigoCategoria, 
				    CategoriaContaGerencial.ctc_descricao as DescricaoCategoria,
				    CategoriaContaGerencial.ctc_receitadespesa as ReceitaDespesaCategoria,
                    sum(0) as Valor_ProvisaoReceber,
                    sum(0) as  Valor_ProvisaoPagar,
                    sum(0) as Valor_RealizadoEntrada,
                    sum(coalesce(mcc_valor,0)+coalesce(mcc_valorjuros,0)+coalesce(mcc_valormulta,0)-coalesce(mcc_valordesconto,0)) as Valor_RealizadoSaida
                    from MovimentoContaCorrente
                    inner join Local on (MovimentoContaCorrente.loc_id = Local.loc_id)
                    inner join ContaGerencial on (MovimentoContaCorrente.ctg_id = ContaGerencial.ctg_id)
                    inner join CategoriaContaGerencial on (ContaGerencial.ctc_id = CategoriaContaGerencial.ctc_id)
                    where Local.emp_id = {2} and Local.loc_id = {3} and MovimentoContaCorrente.mcc_entradasaida = 1
                    and cast(MovimentoContaCorrente.mcc_dataHora as date) between  {0} and {1}
                    and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and cast(orig.mcc_dataHora as date) between {7} and {8})
                    group by Local.emp_id, MovimentoContaCorrente.loc_id, MovimentoContaCorrente.ctg_id, ContaGerencial.ctg_descricao,
                    CategoriaContaGerencial.ctc_id, CategoriaContaGerencial.ctc_descricao, CategoriaContaGerencial.ctc_receitadespesa

                    ) x 
                    group by CodigoEmpresa, CodigoLocal, DataInicial, DataFinal, CodigoContaGerencial, DescricaoContaGerencial,
                    CodigoCategoria, DescricaoCategoria, ReceitaDespesaCategoria
                    order by ReceitaDespesaCategoria desc, CodigoCategoria";

            // DataInicial and DataFinal come from {0} and {1} in every branch, so they are
            // constant within the result and grouping by them never splits an account. The outer
            // select casts them to text. Take a report over three months with this query run for
            // the third month. A counter-entry dated in the third month whose original is in the
            // first is left out, because the original's date lies within {7}..{8} though not
            // within {0}..{1}. The placeholder indices in this text reach {8}.
            return sql;
        }

        /// <summary>
        /// Returns the daily per-category query for one company ({2}) and one site ({3}) over
        /// {0}..{1}. It yields one row per category and day, and management accounts of the same
        /// category are merged. A day row mixes installments dated by due date with movements dated
        /// by movement timestamp, because both kinds of branch feed the same DataPgtoVencimento
        /// column. The reversal check compares the original movement's date with {0} and {1}. So a
        /// counter-entry is left out only when its original lies in this same range, and one whose
        /// original is earlier stays in the inflow or outflow total.
        /// </summary>
        public string BuscaFluxoCaixaDiarioCategoriaAnalitico(List<object> parametrosSql)
        {
            // The outer select turns the date into day/month/year text with to_char. Grouping by
            // the date or by that text gives the same groups, since the format keeps day, month
            // and year. ORDER BY qualifies x.DataPgtoVencimento to sort by the subquery's date
            // value, so rows come out in calendar order; day-first text would sort by day before
            // month. Sorting is ReceitaDespesaCategoria ascending, the reverse of the monthly
            // query, then category, then day. Identifiers are unquoted, so codigoCategoria matches
            // CodigoCategoria. A day with no installment or movement for a category produces no
            // row for it.
            string sql =
                @"select CodigoEmpresa, CodigoLocal, to_char(cast(DataPgtoVencimento as date),'DD/MM/YYYY') as DataPgtoVencimento, CodigoCategoria, DescricaoCategoria, ReceitaDespesaCategoria,
                    sum(Valor_ProvisaoReceber) as Valor_ProvisaoReceber, 
                    sum(Valor_ProvisaoPagar) as Valor_ProvisaoPagar,
                    sum(Valor_RealizadoEntrada) as Valor_RealizadoEntrada, 
                    sum(Valor_RealizadoSaida) as Valor_RealizadoSaida
                    from (select Local.emp_id as CodigoEmpresa,  
					ContaPagarReceber.loc_id as CodigoLocal,  cast(Parcela.prc_datavencimento as date) as DataPgtoVencimento,
                    CategoriaContaGerencial.ctc_id as CodigoCategoria,
				    CategoriaContaGerencial.ctc_descricao as DescricaoCategoria, CategoriaContaGerencial.ctc_receitadespesa as ReceitaDespesaCategoria,
                    sum(prc_valor) as Valor_ProvisaoReceber,
                    sum(0) as Valor_ProvisaoPagar, 
                    sum(0) as Valor_RealizadoEntrada,
                    sum(0) as Valor_RealizadoSaida
                    from ContaPagarReceber
                    inner join Parcela on (ContaPagarReceber.cpr_id = Parcela.cpr_id)
                    inner join Local on (ContaPagarReceber.loc_id = Local.loc_id)
                    inner join ContaGerencial on (ContaPagarReceber.ctg_id = ContaGerencial.ctg_id)
                    inner join CategoriaContaGerencial on (CategoriaContaGerencial.ctc_id = ContaGerencial.ctc_id)
                    where Local.emp_id = {2} and Local.loc_id = {3} and ContaPagarReceber.cpr_pagarreceber = 1
                    and cast(Parcela.prc_datavencimento as date) between {0} and {1}
                    and Parcela.prc_estornado = false and ContaPagarReceber.cpr_estornado = false
                    group by Local.emp_id, ContaPagarReceber.loc_id, cast(Parcela.prc_datavencimento as date),
                    CategoriaContaGerencial.ctc_id, CategoriaContaGerencial.ctc_descricao, CategoriaContaGerencial.ctc_receitadespesa 

                    UNION
                    select Local.emp_id as CodigoEmpresa, ContaPagarReceber.loc_id as CodigoLocal,
					cast(Parcela.prc_datavencimento as date) as DataPgtoVencimento,  
                    CategoriaContaGerencial.ctc_id as CodigoCategoria,
					CategoriaContaGerencial.ctc_descricao as DescricaoCategoria, CategoriaContaGerencial.ctc_receitadespesa as ReceitaDespesaCategoria,
                    sum(0) as Valor_ProvisaoReceber, 
                    sum(prc_valor) as  Valor_ProvisaoPagar,
                    sum(0) as Valor_RealizadoEntrada,
                    sum(0) as Valor_RealizadoSaida
                    from ContaPagarReceber
                    inner join Parcela on (ContaPagarReceber.cpr_id = Parcela.cpr_id)
                    inner join Local on (ContaPagarReceber.loc_id = Local.loc_id)
                    inner join ContaGerencial on (ContaPagarReceber.ctg_id = ContaGerencial.ctg_id)
                    inner join CategoriaContaGerencial on (CategoriaContaGerencial.ctc_id = ContaGerencial.ctc_id)
                    where Local.emp_id = {2} and Local.loc_id = {3} and ContaPagarReceber.cpr_pagarreceber=0
                    and cast(Parcela.prc_datavencimento as date) between {0} and {1}
                    and Parcela.prc_estornado = false and ContaPagarReceber.cpr_estornado = false
                    group by Local.emp_id, ContaPagarReceber.loc_id, cast(Parcela.prc_datavencimento as date),
                    CategoriaContaGerencial.ctc_id, CategoriaContaGerencial.ctc_descricao, CategoriaContaGerencial.ctc_receitadespesa 
                    
                    UNION

                    select Local.emp_id as CodigoEmpresa, MovimentoContaCorrente.loc_id as CodigoLocal,
					cast(MovimentoContaCorrente.mcc_dataHora as date) as DataPgtoVencimento,  
                    CategoriaContaGerencial.ctc_id as CodigoCategoria,
				    CategoriaContaGerencial.ctc_descricao as DescricaoCategoria, CategoriaContaGerencial.ctc_receitadespesa as ReceitaDespesaCategoria,
                    sum(0) as Valor_ProvisaoReceber,
                    sum(0) as  Valor_ProvisaoPagar, 
                    sum(coalesce(mcc_valor,0)+coalesce(mcc_valorjuros,0)+coalesce(mcc_valormulta,0)-coalesce(mcc_valordesconto,0)) as Valor_RealizadoEntrada,
                    sum(0) as Valor_RealizadoSaida
                    from MovimentoContaCorrente
                    inner join Local on (MovimentoContaCorrente.loc_id = Local.loc_id)
                    inner join ContaGerencial on (MovimentoContaCorrente.ctg_id = ContaGerencial.ctg_id)
                    inner join CategoriaContaGerencial on (CategoriaContaGerencial.ctc_id = ContaGerencial.ctc_id)
                    where Local.emp_id = {2} and Local.loc_id = {3} and MovimentoContaCorrente.mcc_entradasaida = 2
                    and cast(MovimentoContaCorrente.mcc_dataHora as date) between {0} and {1}
                    and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and cast(orig.mcc_dataHora as date) between {0} and {1}) 
                    group by Local.emp_id, MovimentoContaCorrente.loc_id, cast(MovimentoContaCorrente.mcc_dataHora as date),
                    CategoriaContaGerencial.ctc_id, CategoriaContaGerencial.ctc_descricao,CategoriaContaGerencial.ctc_receitadespesa 
                    UNION
                    
                    select Local.emp_id as CodigoEmpresa, MovimentoContaCorrente.loc_id as CodigoLocal, 
                    cast(MovimentoContaCorrente.mcc_dataHora as date) as DataPgtoVencimento, 
                    CategoriaContaGerencial.ctc_id as CodigoCategoria,
					CategoriaContaGerencial.ctc_descricao as DescricaoCategoria, CategoriaContaGerencial.ctc_receitadespesa as ReceitaDespesaCategoria,
                    sum(0) as Valor_ProvisaoReceber,
                    sum(0) as  Valor_ProvisaoPagar, 
                    sum(0) as Valor_RealizadoEntrada,
                    sum(coalesce(mcc_valor,0)+coalesce(mcc_valorjuros,0)+coalesce(mcc_valormulta,0)-coalesce(mcc_valordesconto,0)) as Valor_RealizadoSaida
                    from MovimentoContaCorrente
                    inner join Local on (MovimentoContaCorrente.loc_id = Local.loc_id)
                    inner join ContaGerencial on (MovimentoContaCorrente.ctg_id = ContaGerencial.ctg_id)
                    inner join CategoriaContaGerencial on (CategoriaContaGerencial.ctc_id = ContaGerencial.ctc_id)
                    where Local.emp_id = {2} and Local.loc_id = {3} and MovimentoContaCorrente.mcc_entradasaida = 1
                    and cast(MovimentoContaCorrente.mcc_dataHora as date) between {0} and {1}
                    and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and cast(orig.mcc_dataHora as date) between {0} and {1}) 
                    group by Local.emp_id, MovimentoContaCorrente.loc_id, cast(MovimentoContaCorrente.mcc_dataHora as date),
				    CategoriaContaGerencial.ctc_id, CategoriaContaGerencial.ctc_descricao, CategoriaContaGerencial.ctc_receitadespesa 
                    
                    ) x
                    group by CodigoEmpresa, CodigoLocal, DataPgtoVencimento, CodigoCategoria, DescricaoCategoria, ReceitaDespesaCategoria
                    order by ReceitaDespesaCategoria asc, codigoCategoria, x.DataPgtoVencimento";

            // Returned with placeholders unfilled. This text uses indices {0} to {3} only, and it
            // reuses {0} and {1} for both the day window and the reversal check. Whatever replaces
            // {0} and {1} must be a date expression the SQL accepts, since it sits in a between
            // comparison against a cast date.
            return sql;
        }

        /// <summary>
        /// Returns the per-category summary for a whole company. The filter is only Local.emp_id =
        /// {2} over {0}..{1}, with no site placeholder, so every site of the company contributes.
        /// Each site still keeps its own row per category, because CodigoLocal stays in both the
        /// branch and the outer grouping. Dates and management accounts are left out of the
        /// grouping, so each row holds the period totals for one category at one site. The query
        /// has no ORDER BY, so the order of its rows is not fixed by this text.
        /// </summary>
        public string BuscaFluxoCaixaDiarioCategoriaSintetico(List<object> parametrosSql)
        {
            // Installment branches need at least one matching Parcela row, through the inner join.
            // Both Parcela.prc_estornado and ContaPagarReceber.cpr_estornado must be false, so a
            // flag on the account removes all its installments, while a flag on one installment
            // removes only that installment. cpr_pagarreceber 1 feeds receivables and 0 feeds
            // payables; mcc_entradasaida 2 feeds inflows and 1 feeds outflows. Rows with any other
            // value match no branch. Example: category 5 at one site with receivables of 1000 and
            // an outflow of 250 gives branch rows (1000,0,0,0) and (0,0,0,250), summed to
            // (1000,0,0,250).
            string sql =
                @"select CodigoEmpresa, CodigoLocal, CodigoCategoria, DescricaoCategoria, ReceitaDespesaCategoria,
                    sum(Valor_ProvisaoReceber) as Valor_ProvisaoReceber, 
                    sum(Valor_ProvisaoPagar) as Valor_ProvisaoPagar,
                    sum(Valor_RealizadoEntrada) as Valor_RealizadoEntrada, 
                    sum(Valor_RealizadoSaida) as Valor_RealizadoSaida
                    from(select Local.emp_id as CodigoEmpresa, ContaPagarReceber.loc_id as CodigoLocal,
                    CategoriaContaGerencial.ctc_id as CodigoCategoria, CategoriaContaGerencial.ctc_descricao as DescricaoCategoria, CategoriaContaGerencial.ctc_receitadespesa as ReceitaDespesaCategoria,
                    sum(prc_valor) as Valor_ProvisaoReceber,
                    sum(0) as Valor_ProvisaoPagar,
                    sum(0) as Valor_RealizadoEntrada,
                    sum(0) as Valor_RealizadoSaida
                    from ContaPagarReceber
                    inner join Parcela on (ContaPagarReceber.cpr_id = Parcela.cpr_id)
                    inner join Local on (ContaPagarReceber.loc_id = Local.loc_id)
                    inner join ContaGerencial on (ContaPagarReceber.ctg_id = ContaGerencial.ctg_id)
                    inner join CategoriaContaGerencial on (CategoriaContaGerencial.ctc_id = ContaGerencial.ctc_id)
                    where Local.emp_id = {2}
                    and ContaPagarReceber.cpr_pagarreceber = 1 and cast(Parcela.prc_datavencimento as date) between {0} and {1}
                    and Parcela.prc_estornado = false and ContaPagarReceber.cpr_estornado = false
                    group by Local.emp_id, ContaPagarReceber.loc_id, CategoriaContaGerencial.ctc_id, CategoriaContaGerencial.ctc_descricao, CategoriaContaGerencial.ctc_receitadespesa

                    UNION
                    select Local.emp_id as CodigoEmpresa, ContaPagarReceber.loc_id as CodigoLocal, 
                    CategoriaContaGerencial.ctc_id as CodigoCategoria, CategoriaContaGerencial.ctc_descricao as DescricaoCategoria, CategoriaContaGerencial.ctc_receitadespesa as ReceitaDespesaCategoria,
                    sum(0) as Valor_ProvisaoReceber, 
                    sum(prc_valor) as Valor_ProvisaoPagar,
                    sum(0) as Valor_RealizadoEntrada,
                    sum(0) as Valor_RealizadoSaida
                    from ContaPagarReceber
                    inner join Parcela on (ContaPagarReceber.cpr_id = Parcela.cpr_id)
                    inner join Local on (ContaPagarReceber.loc_id = Local.loc_id)
                    inner join ContaGerencial on (ContaPagarReceber.ctg_id = ContaGerencial.ctg_id)
                    inner join CategoriaContaGerencial on (CategoriaContaGerencial.ctc_id = ContaGerencial.ctc_id)
                    where Local.emp_id = {2} and ContaPagarReceber.cpr_pagarreceber = 0
                    and cast(Parcela.prc_datavencimento as date) between {0} and {1}
                    and Parcela.prc_estornado = false and ContaPagarReceber.cpr_estornado = false
                    group by Local.emp_id, ContaPagarReceber.loc_id, 
                    CategoriaContaGerencial.ctc_id, CategoriaContaGerencial.ctc_descricao, CategoriaContaGerencial.ctc_receitadespesa

                    UNION

                    select Local.emp_id as CodigoEmpresa, MovimentoContaCorrente.loc_id as CodigoLocal,
                    CategoriaContaGerencial.ctc_id as CodigoCategoria, CategoriaContaGerencial.ctc_descricao as DescricaoCategoria, CategoriaContaGerencial.ctc_receitadespesa as ReceitaDespesaCategoria,
                    sum(0) as Valor_ProvisaoReceber,
                    sum(0) as Valor_ProvisaoPagar, 
                    sum(coalesce(mcc_valor,0)+coalesce(mcc_valorjuros,0)+coalesce(mcc_valormulta,0)-coalesce(mcc_valordesconto,0)) as Valor_RealizadoEntrada,
                    sum(0) as Valor_RealizadoSaida
                    from MovimentoContaCorrente
                    inner join Local on (MovimentoContaCorrente.loc_id = Local.loc_id)
                    inner join ContaGerencial on (MovimentoContaCorrente.ctg_id = ContaGerencial.ctg_id)
                    inner join CategoriaContaGerencial on (CategoriaContaGerencial.ctc_id = ContaGerencial.ctc_id)
                    where Local.emp_id = {2} and MovimentoContaCorrente.mcc_entradasaida = 2
                    and cast(MovimentoContaCorrente.mcc_dataHora as date) between {0} and {1}
                    and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and cast(orig.mcc_dataHora as date) between {0} and {1})
                    group by Local.emp_id, MovimentoContaCorrente.loc_id, 
                    CategoriaContaGerencial.ctc_id, CategoriaContaGerencial.ctc_descricao, CategoriaContaGerencial.ctc_receitadespesa
                    UNION

                    select Local.emp_id as CodigoEmpresa, MovimentoContaCorrente.loc_id as CodigoLocal, 
                    CategoriaContaGerencial.ctc_id as CodigoCategoria, CategoriaContaGerencial.ctc_descricao as DescricaoCategoria, CategoriaContaGerencial.ctc_receitadespesa as ReceitaDespesaCategoria,
                    sum(0) as Valor_ProvisaoReceber,
                    sum(0) as Valor_ProvisaoPagar, 
                    sum(0) as Valor_RealizadoEntrada,
                    sum(coalesce(mcc_valor,0)+coalesce(mcc_valorjuros,0)+coalesce(mcc_valormulta,0)-coalesce(mcc_valordesconto,0)) as Valor_RealizadoSaida
                    from MovimentoContaCorrente
                    inner join Local on (MovimentoContaCorrente.loc_id = Local.loc_id)
                    inner join ContaGerencial on (MovimentoContaCorrente.ctg_id = ContaGerencial.ctg_id)
                    inner join CategoriaContaGerencial on (CategoriaContaGerencial.ctc_id = ContaGerencial.ctc_id)
                    where Local.emp_id = {2} and MovimentoContaCorrente.mcc_entradasaida = 1
                    and cast(MovimentoContaCorrente.mcc_dataHora as date) between {0} and {1}
                    and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and cast(orig.mcc_dataHora as date) between {0} and {1})
                    group by Local.emp_id, MovimentoContaCorrente.loc_id, 
					CategoriaContaGerencial.ctc_id, CategoriaContaGerencial.ctc_descricao, CategoriaContaGerencial.ctc_receitadespesa
                    ) x
                    group by CodigoEmpresa, CodigoLocal, CodigoCategoria, DescricaoCategoria, ReceitaDespesaCategoria";

            // Returned with placeholders unfilled. This text refers only to {0}, {1} and {2}, so a
            // value supplied at position {3} has no effect on this query, and results for every
            // site of the company come back together.
            return sql;
        }
    }
}
