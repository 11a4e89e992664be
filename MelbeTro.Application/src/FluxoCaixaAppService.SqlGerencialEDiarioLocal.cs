/*
 * Builds three SQL query strings for a cash-flow report and returns them without running them,
 * with numbered placeholders left for the caller to fill. Each query unions four grouped branches:
 * receivable instalments by due date, payable instalments by due date, incoming current-account
 * movements and outgoing ones. Each branch puts its sum in its own column and zero in the other
 * three, and an outer query re-sums them so each key gets one row carrying all four columns. The
 * methods differ in grouping: per day and management account, per management account over the
 * whole range, or per day and location across a whole company. None of them reads its list
 * argument or keeps any state.
 */
using System;
using System.Collections.Generic;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Entities;
using MelbeTro.Helpers;
using MelbeTro.Domain.Interfaces.Repository;
using System.Linq;

namespace MelbeTro.Application
{
    public partial class FluxoCaixaAppService : IFluxoCaixaAppService
    {
        /// <summary>
        /// Returns the per-day, per-management-account query for one company {2} and one location
        /// {3} over the inclusive date range {0} to {1}. The parametros argument is never read.
        /// Each output row stands for one due or movement date, one management account with its
        /// category, and the four summed columns. The date is cut to a date without time inside the
        /// branches, so all entries from one day share a row. It is then formatted as DD/MM/YYYY
        /// text in the outer select. Rows are ordered by the category's revenue/expense flag,
        /// descending, and the query sets no further order within each flag value.
        /// </summary>
        public string FluxoCaixaGerencialDiario(List<Object> parametros)
        {
            // Branch mapping: cpr_pagarreceber 1 feeds Valor_ProvisaoReceber and 0 feeds
            // Valor_ProvisaoPagar, by instalment due date, skipping reversed instalments and
            // reversed accounts; mcc_entradasaida 2 feeds Valor_RealizadoEntrada and 1 feeds
            // Valor_RealizadoSaida, by movement date. A movement counts value plus interest plus
            // fine minus discount, each null part taken as 0, so 100, 5, null and 10 give 95. A
            // non-reversed movement is still dropped when the movement it points to through
            // mcc_movimentoestornado is dated within {0} to {1}; if that original lies outside the
            // range, the counter-entry stays in the totals.
            string sql = @"select CodigoEmpresa, CodigoLocal,CodigoLocal, to_char(cast(DataPgtoVencimento as date),'DD/MM/YYYY') as DataPgtoVencimento, CodigoContaGerencial, DescricaoContaGerencial,
					CodigoCategoria, DescricaoCategoria, ReceitaDespesaCategoria,
                    sum(Valor_ProvisaoReceber) as Valor_ProvisaoReceber,
                    sum(Valor_ProvisaoPagar) as Valor_ProvisaoPagar, 
                    sum(Valor_RealizadoEntrada) as Valor_RealizadoEntrada, 
                    sum(Valor_RealizadoSaida) as Valor_RealizadoSaida 
                    from (select Local.emp_id as CodigoEmpresa, ContaPagarReceber.loc_id as CodigoLocal, cast(Parcela.prc_datavencimento as date) as DataPgtoVencimento,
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
                    and cast(Parcela.prc_datavencimento as date) between {0} and {1}
                    and Parcela.prc_estornado = false and ContaPagarReceber.cpr_estornado = false 
                    group by Local.emp_id, ContaPagarReceber.loc_id, cast(Parcela.prc_datavencimento as date), ContaPagarReceber.ctg_id, ContaGerencial.ctg_descricao,
                    CategoriaContaGerencial.ctc_id, CategoriaContaGerencial.ctc_descricao, CategoriaContaGerencial.ctc_receitadespesa 

                    UNION

                    select Local.emp_id as CodigoEmpresa, ContaPagarReceber.loc_id as CodigoLocal, cast(Parcela.prc_datavencimento as date) as DataPgtoVencimento,  
                    ContaPagarReceber.ctg_id as CodigoContaGerencial,
			        ContaGerencial.ctg_descricao as DescricaoContaGerencial,CategoriaContaGerencial.ctc_id as CodigoCategoria,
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
                    and cast(Parcela.prc_datavencimento as date) between {0} and {1}
                    and Parcela.prc_estornado = false and ContaPagarReceber.cpr_estornado = false 
                    group by Local.emp_id, ContaPagarReceber.loc_id, cast(Parcela.prc_datavencimento as date), ContaPagarReceber.ctg_id, ContaGerencial.ctg_descricao,
                    CategoriaContaGerencial.ctc_id, CategoriaContaGerencial.ctc_descricao, CategoriaContaGerencial.ctc_receitadespesa
 	

                    UNION

                    select Local.emp_id as CodigoEmpresa, MovimentoContaCorrente.loc_id as CodigoLocal,cast(MovimentoContaCorrente.mcc_dataHora as date) as DataPgtoVencimento, 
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
                    and cast(MovimentoContaCorrente.mcc_dataHora as date) between {0} and {1}
                    and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and cast(orig.mcc_dataHora as date) between {0} and {1}) 
                    group by Local.emp_id, MovimentoContaCorrente.loc_id, cast(MovimentoContaCorrente.mcc_dataHora as date), MovimentoContaCorrente.ctg_id, ContaGerencial.ctg_descricao,
                    CategoriaContaGerencial.ctc_id, CategoriaContaGerencial.ctc_descricao, CategoriaContaGerencial.ctc_receitadespesa

                    UNION 

                    select Local.emp_id as CodigoEmpresa, MovimentoContaCorrente.loc_id as CodigoLocal,cast(MovimentoContaCorrente.mcc_dataHora as date) as DataPgtoVencimento, 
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
                    and cast(MovimentoContaCorrente.mcc_dataHora as date) between {0} and {1}
                    and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and cast(orig.mcc_dataHora as date) between {0} and {1})
                    group by Local.emp_id, MovimentoContaCorrente.loc_id, cast(MovimentoContaCorrente.mcc_dataHora as date), MovimentoContaCorrente.ctg_id, ContaGerencial.ctg_descricao,
                    CategoriaContaGerencial.ctc_id, CategoriaContaGerencial.ctc_descricao, CategoriaContaGerencial.ctc_receitadespesa

                    ) x 
                    group by CodigoEmpresa, CodigoLocal, DataPgtoVencimento, CodigoContaGerencial, DescricaoContaGerencial,
                    CodigoCategoria, DescricaoCategoria, ReceitaDespesaCategoria
                    order by ReceitaDespesaCategoria desc";

            //{2} = empresa, {3} = Local 

            return sql;
        }


        /// <summary>
        /// This returns SQL text with the placeholders {0} to {3} still in place, filled by the
        /// caller: {0} and {1} are the date range, {2} the company and {3} the location. The method
        /// never reads parametros.
        /// {7} and {8} are the whole report's range: a counter-entry whose original lies in it is left out.
        /// </summary>
        public string FluxoCaixaGerencialMensal(List<Object> parametros)
        {
            // Uses the same four branches, filters and amount formula as the daily query, but the
            // date is absent from every select and group by, so each account and category gets one
            // row for the whole range {0} to {1}. For example, receivable instalments of 100 and
            // 50 for one account, due on two different days in the range, give
            // Valor_ProvisaoReceber 150 in a single row. UNION drops exact duplicate rows. Within
            // a branch the group key is unique, and each branch sums into a different column, so
            // only rows whose sums are all zero can merge, and the outer totals stay the same.
            string sql = @"select CodigoEmpresa, CodigoLocal, CodigoContaGerencial, DescricaoContaGerencial,
					CodigoCategoria, DescricaoCategoria, ReceitaDespesaCategoria,
                    sum(Valor_ProvisaoReceber) as Valor_ProvisaoReceber,
                    sum(Valor_ProvisaoPagar) as Valor_ProvisaoPagar, 
                    sum(Valor_RealizadoEntrada) as Valor_RealizadoEntrada, 
                    sum(Valor_RealizadoSaida) as Valor_RealizadoSaida 
                    from (select Local.emp_id as CodigoEmpresa, ContaPagarReceber.loc_id as CodigoLocal,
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
                    and cast(Parcela.prc_datavencimento as date) between {0} and {1}
                    and Parcela.prc_estornado = false and ContaPagarReceber.cpr_estornado = false 
                    group by Local.emp_id, ContaPagarReceber.loc_id, ContaPagarReceber.ctg_id, ContaGerencial.ctg_descricao,
                    CategoriaContaGerencial.ctc_id, CategoriaContaGerencial.ctc_descricao, CategoriaContaGerencial.ctc_receitadespesa 

                    UNION

                    select Local.emp_id as CodigoEmpresa, ContaPagarReceber.loc_id as CodigoLocal, 
                    ContaPagarReceber.ctg_id as CodigoContaGerencial,
			        ContaGerencial.ctg_descricao as DescricaoContaGerencial,CategoriaContaGerencial.ctc_id as CodigoCategoria,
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
                    and cast(Parcela.prc_datavencimento as date) between {0} and {1}
                    and Parcela.prc_estornado = false and ContaPagarReceber.cpr_estornado = false 
                    group by Local.emp_id, ContaPagarReceber.loc_id, ContaPagarReceber.ctg_id, ContaGerencial.ctg_descricao,
                    CategoriaContaGerencial.ctc_id, CategoriaContaGerencial.ctc_descricao, CategoriaContaGerencial.ctc_receitadespesa
 	

                    UNION

                    select Local.emp_id as CodigoEmpresa, MovimentoContaCorrente.loc_id as CodigoLocal,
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
                    and cast(MovimentoContaCorrente.mcc_dataHora as date) between {0} and {1}
                    and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and cast(orig.mcc_dataHora as date) between {7} and {8}) 
                    group by Local.emp_id, MovimentoContaCorrente.loc_id, MovimentoContaCorrente.ctg_id, ContaGerencial.ctg_descricao,
                    CategoriaContaGerencial.ctc_id, CategoriaContaGerencial.ctc_descricao, CategoriaContaGerencial.ctc_receitadespesa

                    UNION 

                    select Local.emp_id as CodigoEmpresa, MovimentoContaCorrente.loc_id as CodigoLocal,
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
                    and cast(MovimentoContaCorrente.mcc_dataHora as date) between {0} and {1}
                    and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and cast(orig.mcc_dataHora as date) between {7} and {8})
                    group by Local.emp_id, MovimentoContaCorrente.loc_id, MovimentoContaCorrente.ctg_id, ContaGerencial.ctg_descricao,
                    CategoriaContaGerencial.ctc_id, CategoriaContaGerencial.ctc_descricao, CategoriaContaGerencial.ctc_receitadespesa

                    ) x 
                    group by CodigoEmpresa, CodigoLocal, CodigoContaGerencial, DescricaoContaGerencial,
                    CodigoCategoria, DescricaoCategoria, ReceitaDespesaCategoria
                    order by ReceitaDespesaCategoria desc";

            //{2} = empresa, {3} = Local 

            return sql;
        }

/// <summary>
/// Returns the per-day summary query for company {2} over the inclusive range {0} to {1}, with no
/// management account or category columns. The parametrosSql argument is never read. There is no
/// location filter, so a company with two locations yields one row per location per date, each with
/// the four summed columns.
/// </summary>
public string BuscaFluxoCaixaDiarioLocalSintetico(List<object> parametrosSql)
{
	// Re-sums the branch rows per company, location and date. For example, a location with a 200
	// receivable instalment and an 80 incoming movement on the same day gets one row of 200, 0,
	// 80, 0. The outer select turns the date into DD/MM/YYYY text, but order by names
	// x.DataPgtoVencimento, the inner date value, so rows sort by calendar order within each
	// location. Sorting the text instead would put the 2nd of a month before the 15th of the month
	// before it. Reversal filtering and the amount formula match the other queries, and the
	// original movement's date is checked against {0} to {1}.
	string sql = @"select CodigoEmpresa, CodigoLocal, to_char(cast(DataPgtoVencimento as date),'DD/MM/YYYY') as DataPgtoVencimento, 
                    sum(Valor_ProvisaoReceber) as Valor_ProvisaoReceber, 
                    sum(Valor_ProvisaoPagar) as Valor_ProvisaoPagar,
                    sum(Valor_RealizadoEntrada) as Valor_RealizadoEntrada, 
                    sum(Valor_RealizadoSaida) as Valor_RealizadoSaida
                    from (select Local.emp_id as CodigoEmpresa, ContaPagarReceber.loc_id as CodigoLocal, 
                    cast(Parcela.prc_datavencimento as date) as DataPgtoVencimento, 
                    sum(prc_valor) as Valor_ProvisaoReceber,
                    sum(0) as Valor_ProvisaoPagar, 
                    sum(0) as Valor_RealizadoEntrada,
                    sum(0) as Valor_RealizadoSaida
                    from ContaPagarReceber
                    inner join Parcela on (ContaPagarReceber.cpr_id = Parcela.cpr_id)
                    inner join Local on (ContaPagarReceber.loc_id = Local.loc_id)
                    where Local.emp_id = {2} and ContaPagarReceber.cpr_pagarreceber = 1
                    and cast(Parcela.prc_datavencimento as date) between {0} and {1}
                    and Parcela.prc_estornado = false and ContaPagarReceber.cpr_estornado = false
                    group by Local.emp_id, ContaPagarReceber.loc_id, cast(Parcela.prc_datavencimento as date)

                    UNION
                    select Local.emp_id as CodigoEmpresa, ContaPagarReceber.loc_id as CodigoLocal, 
                    cast(Parcela.prc_datavencimento as date) as DataPgtoVencimento, 
                    sum(0) as Valor_ProvisaoReceber, 
                    sum(prc_valor) as  Valor_ProvisaoPagar,
                    sum(0) as Valor_RealizadoEntrada,
                    sum(0) as Valor_RealizadoSaida
                    from ContaPagarReceber
                    inner join Parcela on (ContaPagarReceber.cpr_id = Parcela.cpr_id)
                    inner join Local on (ContaPagarReceber.loc_id = Local.loc_id)
                    where Local.emp_id = {2} and ContaPagarReceber.cpr_pagarreceber=0
                    and cast(Parcela.prc_datavencimento as date) between {0} and {1}
                    and Parcela.prc_estornado = false and ContaPagarReceber.cpr_estornado = false
                    group by Local.emp_id, ContaPagarReceber.loc_id, cast(Parcela.prc_datavencimento as date)
                    
                    UNION

                    select Local.emp_id as CodigoEmpresa, MovimentoContaCorrente.loc_id as CodigoLocal, 
                    cast(MovimentoContaCorrente.mcc_dataHora as date) as DataPgtoVencimento, 
                    sum(0) as Valor_ProvisaoReceber,
                    sum(0) as  Valor_ProvisaoPagar, 
                    sum(coalesce(mcc_valor,0)+coalesce(mcc_valorjuros,0)+coalesce(mcc_valormulta,0)-coalesce(mcc_valordesconto,0)) as Valor_RealizadoEntrada,
                    sum(0) as Valor_RealizadoSaida
                    from MovimentoContaCorrente
                    inner join Local on (MovimentoContaCorrente.loc_id = Local.loc_id)
                    where Local.emp_id = {2} and MovimentoContaCorrente.mcc_entradasaida = 2
                    and cast(MovimentoContaCorrente.mcc_dataHora as date) between {0} and {1}
                    and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and cast(orig.mcc_dataHora as date) between {0} and {1})
                    group by Local.emp_id, MovimentoContaCorrente.loc_id, cast(MovimentoContaCorrente.mcc_dataHora as date)
                    
                    UNION
                    
                    select Local.emp_id as CodigoEmpresa, MovimentoContaCorrente.loc_id as CodigoLocal, 
                    cast(MovimentoContaCorrente.mcc_dataHora as date) as DataPgtoVencimento, 
                    sum(0) as Valor_ProvisaoReceber,
                    sum(0) as  Valor_ProvisaoPagar, 
                    sum(0) as Valor_RealizadoEntrada,
                    sum(coalesce(mcc_valor,0)+coalesce(mcc_valorjuros,0)+coalesce(mcc_valormulta,0)-coalesce(mcc_valordesconto,0)) as Valor_RealizadoSaida
                    from MovimentoContaCorrente
                    inner join Local on (MovimentoContaCorrente.loc_id = Local.loc_id)
                    where Local.emp_id = {2} and MovimentoContaCorrente.mcc_entradasaida = 1
                    and cast(MovimentoContaCorrente.mcc_dataHora as date) between {0} and {1}
                    and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and cast(orig.mcc_dataHora as date) between {0} and {1}) 
                    group by Local.emp_id, MovimentoContaCorrente.loc_id, cast(MovimentoContaCorrente.mcc_dataHora as date)
                    
                    ) x
                    group by CodigoEmpresa, CodigoLocal,  DataPgtoVencimento
                    order by CodigoLocal, x.DataPgtoVencimento asc";
	
	// The string goes back with {0}, {1} and {2} still in it. Because they are compared against
	// cast dates and a company id, the caller has to substitute SQL date expressions for {0} and
	// {1} and an id for {2} before running it. The text holds no other braces, so numbered
	// placeholder substitution leaves the rest of the SQL unchanged.
	return sql;
}

    }
}
