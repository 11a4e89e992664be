/*
 * Builds SQL query text for three cash-flow reports: a yearly summary for one location, a yearly
 * breakdown by managerial account across a company's locations, and a per-location summary over an
 * exact range of days. Each method only returns a fixed string with composite-format placeholders,
 * so the caller fills the slots and runs the query. All three share one shape. Four grouped
 * selects cover receivable installments, payable installments, incoming movements and outgoing
 * movements, and each fills one amount column with zero in the others. They are joined by UNION
 * and summed again by an outer query, so each key ends with one row carrying all four totals. The
 * methods share no state and do not call one another.
 */
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Interfaces.Repository;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace MelbeTro.Application
{
    public partial class FluxoCaixaAppService : MelbeTro.Domain.Interfaces.Application.IFluxoCaixaAppService
    {
        #region Fluxo Caixa Anual

        /// <summary>
        /// Builds the yearly cash-flow summary for one location of one company, returning one row
        /// per company and location. {0} and {1} are the start and end dates, {2} the company and
        /// {3} the location. These placeholders are substituted into the SQL text that is returned,
        /// so whatever fills them must yield valid date and id literals.
        /// {7} and {8} are the whole report's range: a counter-entry whose original lies in it is left out.
        /// </summary>
        public string BuscaFluxoCaixaAnualLocalSintetico(List<object> parametros)
        {
            // Each branch groups by emp_id and loc_id, which {2} and {3} fix, so the outer sum
            // yields one row, or no row when no branch matches. DataInicial and DataFinal are the
            // same constants in every branch, so grouping on them never splits a row. Dates are
            // matched by calendar year only: a start in March and an end in February of the next
            // year take in both whole years. Movement amounts are mcc_valor plus juros and multa
            // minus desconto, with nulls counted as zero, so 100 + null + 2 - 10 gives 92.
            return @"select CodigoEmpresa, CodigoLocal, cast(DataInicial as text) as DataInicial, cast(DataFinal as text) as DataFinal,  
                                sum(Valor_ProvisaoReceber) as Valor_ProvisaoReceber,  
                                sum(Valor_ProvisaoPagar) as Valor_ProvisaoPagar,  
                                sum(Valor_RealizadoEntrada) as Valor_RealizadoEntrada,  
                                sum(Valor_RealizadoSaida) as Valor_RealizadoSaida  
                                from (select Local.emp_id as CodigoEmpresa, ContaPagarReceber.loc_id as CodigoLocal, 
								cast({0} as date) as DataInicial, cast({1} as date) as DataFinal,  
                                sum(prc_valor) as Valor_ProvisaoReceber,  
                                sum(0) as Valor_ProvisaoPagar,  sum(0) as Valor_RealizadoEntrada,  
                                sum(0) as Valor_RealizadoSaida  
                                from ContaPagarReceber  inner join Parcela on (ContaPagarReceber.cpr_id = Parcela.cpr_id)  
                                inner join Local on (ContaPagarReceber.loc_id = Local.loc_id)  
                                where Local.emp_id = {2} and Local.loc_id = {3} and ContaPagarReceber.cpr_pagarreceber = 1 
                                and EXTRACT(YEAR FROM cast(Parcela.prc_datavencimento as date)) between EXTRACT(YEAR FROM cast({0} as date)) and EXTRACT(YEAR FROM cast({1} as date)) and Parcela.prc_estornado = false 
                                and ContaPagarReceber.cpr_estornado = false  group by Local.emp_id, ContaPagarReceber.loc_id
                                UNION  
                                select Local.emp_id as CodigoEmpresa, ContaPagarReceber.loc_id as CodigoLocal, cast({0} as date) as DataInicial, cast({1} as date) as DataFinal,  
                                sum(0) as Valor_ProvisaoReceber,  sum(prc_valor) as  Valor_ProvisaoPagar,  
                                sum(0) as Valor_RealizadoEntrada,  sum(0) as Valor_RealizadoSaida  from ContaPagarReceber  
                                inner join Parcela on (ContaPagarReceber.cpr_id = Parcela.cpr_id)  
                                inner join Local on (ContaPagarReceber.loc_id = Local.loc_id)  
                                where Local.emp_id = {2} and Local.loc_id = {3} and ContaPagarReceber.cpr_pagarreceber=0 and EXTRACT(YEAR FROM cast(Parcela.prc_datavencimento as date)) 
                                between EXTRACT(YEAR FROM cast({0} as date)) and EXTRACT(YEAR FROM cast({1} as date)) and Parcela.prc_estornado = false and ContaPagarReceber.cpr_estornado = false  
                                group by Local.emp_id, ContaPagarReceber.loc_id
                                UNION
                                select Local.emp_id as CodigoEmpresa, MovimentoContaCorrente.loc_id as CodigoLocal, cast({0} as date) as DataInicial, cast({1} as date) as DataFinal, 
                                sum(0) as Valor_ProvisaoReceber,  
                                sum(0) as  Valor_ProvisaoPagar,  
                                sum(coalesce(mcc_valor,0)+coalesce(mcc_valorjuros,0)+coalesce(mcc_valormulta,0)-coalesce(mcc_valordesconto,0)) as Valor_RealizadoEntrada,  
                                sum(0) as Valor_RealizadoSaida  
                                from MovimentoContaCorrente  
                                inner join Local on (MovimentoContaCorrente.loc_id = Local.loc_id)  
                                where Local.emp_id = {2} and Local.loc_id = {3} and
                                MovimentoContaCorrente.mcc_entradasaida = 2  and EXTRACT(YEAR FROM cast(MovimentoContaCorrente.mcc_dataHora as date))
                                between EXTRACT(YEAR FROM cast({0} as date))
                                and EXTRACT(YEAR FROM cast({1} as date)) and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and EXTRACT(YEAR FROM cast(orig.mcc_dataHora as date)) between EXTRACT(YEAR FROM cast({7} as date)) and EXTRACT(YEAR FROM cast({8} as date)))  
                                group by Local.emp_id, MovimentoContaCorrente.loc_id
                                UNION  
                                select Local.emp_id as CodigoEmpresa, MovimentoContaCorrente.loc_id as CodigoLocal, cast({0} as date) as DataInicial, cast({1} as date) as DataFinal,  
                                sum(0) as Valor_ProvisaoReceber,  
                                sum(0) as  Valor_ProvisaoPagar,  
                                sum(0) as Valor_RealizadoEntrada,  
                                sum(coalesce(mcc_valor,0)+coalesce(mcc_valorjuros,0)+coalesce(mcc_valormulta,0)-coalesce(mcc_valordesconto,0)) as Valor_RealizadoSaida  
                                from MovimentoContaCorrente  
                                inner join Local on (MovimentoContaCorrente.loc_id = Local.loc_id)  
                                where Local.emp_id = {2} and Local.loc_id = {3} and MovimentoContaCorrente.mcc_entradasaida = 1 and EXTRACT(YEAR FROM cast(MovimentoContaCorrente.mcc_dataHora as date))  
                                between EXTRACT(YEAR FROM cast({0} as date)) and EXTRACT(YEAR FROM cast({1} as date)) and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and EXTRACT(YEAR FROM cast(orig.mcc_dataHora as date)) between EXTRACT(YEAR FROM cast({7} as date)) and EXTRACT(YEAR FROM cast({8} as date)))  
                                group by Local.emp_id, MovimentoContaCorrente.loc_id
                                
                                 ) x  group by CodigoEmpresa, CodigoLocal, DataInicial, DataFinal";
        }

        /// <summary>
        /// Returns query text for a yearly report of one company, filtered by {2} alone, with one
        /// row per location and managerial account. {0} and {1} give the years and also bound the
        /// counter-entry check, where the summary variant uses {7} and {8}. Installments and
        /// movements reach the result only through an inner join with ContaGerencial, so rows whose
        /// ctg_id is null or matches no account are left out. DataInicial and DataFinal are cast
        /// back to text in the outer select.
        /// </summary>
        public string BuscaFluxoCaixaAnualLocalAnalitico(List<object> parametros)
        {
            // Each branch groups by company, location, account id and description, so the outer
            // query merges up to four branch rows sharing those keys. An account with only
            // payables therefore gets zero, not null, in the other three columns. UNION can merge
            // rows from different branches only when all their amounts are equal, because each
            // branch fills a different column, so no non-zero amount is lost. Movements flagged 2
            // feed RealizadoEntrada and those flagged 1 feed RealizadoSaida. A movement is dropped
            // when it is marked reversed, or when the movement it reverses is dated within the
            // years of {0} and {1}.
            return @"select CodigoEmpresa, CodigoLocal, cast(DataInicial as text) as DataInicial, cast(DataFinal as text) as DataFinal, CodigoContaGerencial, DescricaoContaGerencial, 
                                sum(Valor_ProvisaoReceber) as Valor_ProvisaoReceber,  
                                sum(Valor_ProvisaoPagar) as Valor_ProvisaoPagar,  
                                sum(Valor_RealizadoEntrada) as Valor_RealizadoEntrada,  
                                sum(Valor_RealizadoSaida) as Valor_RealizadoSaida  
                                from (select Local.emp_id as CodigoEmpresa, ContaPagarReceber.loc_id as CodigoLocal, 
					         	cast({0} as date) as DataInicial, cast({1} as date) as DataFinal,
								ContaPagarReceber.ctg_id as CodigoContaGerencial, ContaGerencial.ctg_descricao as DescricaoContaGerencial,   
                                sum(prc_valor) as Valor_ProvisaoReceber,  
                                sum(0) as Valor_ProvisaoPagar,  sum(0) as Valor_RealizadoEntrada,  
                                sum(0) as Valor_RealizadoSaida  
                                from ContaPagarReceber  inner join Parcela on (ContaPagarReceber.cpr_id = Parcela.cpr_id)  
                                inner join Local on (ContaPagarReceber.loc_id = Local.loc_id)  
                                inner join ContaGerencial on (ContaPagarReceber.ctg_id = ContaGerencial.ctg_id)
                                where Local.emp_id = {2} and ContaPagarReceber.cpr_pagarreceber = 1 
                                and EXTRACT(YEAR FROM cast(Parcela.prc_datavencimento as date)) between EXTRACT(YEAR FROM cast({0} as date)) and EXTRACT(YEAR FROM cast({1} as date))
                                and Parcela.prc_estornado = false 
                                and ContaPagarReceber.cpr_estornado = false  
								group by Local.emp_id, ContaPagarReceber.loc_id, ContaPagarReceber.loc_id, ContaPagarReceber.ctg_id, ContaGerencial.ctg_descricao
                                UNION  
                                select Local.emp_id as CodigoEmpresa, ContaPagarReceber.loc_id as CodigoLocal, cast({0} as date) as DataInicial, 
                                cast({1} as date) as DataFinal, ContaPagarReceber.ctg_id as CodigoContaGerencial, ContaGerencial.ctg_descricao as DescricaoContaGerencial,   
								sum(0) as Valor_ProvisaoReceber,  sum(prc_valor) as  Valor_ProvisaoPagar,  
                                sum(0) as Valor_RealizadoEntrada,  sum(0) as Valor_RealizadoSaida  from ContaPagarReceber  
                                inner join Parcela on (ContaPagarReceber.cpr_id = Parcela.cpr_id)  
                                inner join Local on (ContaPagarReceber.loc_id = Local.loc_id) 
                                inner join ContaGerencial on (ContaPagarReceber.ctg_id = ContaGerencial.ctg_id)										   
                                where Local.emp_id = {2} and ContaPagarReceber.cpr_pagarreceber=0 and EXTRACT(YEAR FROM cast(Parcela.prc_datavencimento as date))
                                between EXTRACT(YEAR FROM cast({0} as date)) and EXTRACT(YEAR FROM cast({1} as date)) and Parcela.prc_estornado = false and ContaPagarReceber.cpr_estornado = false  
                                group by Local.emp_id, ContaPagarReceber.loc_id, ContaPagarReceber.ctg_id, ContaGerencial.ctg_descricao
                                UNION
                                select Local.emp_id as CodigoEmpresa, MovimentoContaCorrente.loc_id as CodigoLocal, cast({0} as date) as DataInicial, cast({1} as date) as DataFinal, 
                                MovimentoContaCorrente.ctg_id as CodigoContaGerencial, ContaGerencial.ctg_descricao as DescricaoContaGerencial,
                                sum(0) as Valor_ProvisaoReceber,  
                                sum(0) as  Valor_ProvisaoPagar,  
                                sum(coalesce(mcc_valor,0)+coalesce(mcc_valorjuros,0)+coalesce(mcc_valormulta,0)-coalesce(mcc_valordesconto,0)) as Valor_RealizadoEntrada,  
                                sum(0) as Valor_RealizadoSaida  
                                from MovimentoContaCorrente  
                                inner join Local on (MovimentoContaCorrente.loc_id = Local.loc_id)  
                                inner join ContaGerencial on (MovimentoContaCorrente.ctg_id = ContaGerencial.ctg_id)
                                where Local.emp_id = {2} and 
                                MovimentoContaCorrente.mcc_entradasaida = 2 and EXTRACT(YEAR FROM cast(MovimentoContaCorrente.mcc_dataHora as date))   
                                between EXTRACT(YEAR FROM cast({0} as date)) and EXTRACT(YEAR FROM cast({1} as date))
                                and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and EXTRACT(YEAR FROM cast(orig.mcc_dataHora as date)) between EXTRACT(YEAR FROM cast({0} as date)) and EXTRACT(YEAR FROM cast({1} as date)))  
                                group by Local.emp_id, MovimentoContaCorrente.loc_id, MovimentoContaCorrente.ctg_id, ContaGerencial.ctg_descricao
                                UNION  
                                select Local.emp_id as CodigoEmpresa, MovimentoContaCorrente.loc_id as CodigoLocal, cast({0} as date) as DataInicial, cast({1} as date) as DataFinal,  
                                MovimentoContaCorrente.ctg_id as CodigoContaGerencial, ContaGerencial.ctg_descricao as DescricaoContaGerencial,
                                sum(0) as Valor_ProvisaoReceber,  
                                sum(0) as  Valor_ProvisaoPagar,  
                                sum(0) as Valor_RealizadoEntrada,  
                                sum(coalesce(mcc_valor,0)+coalesce(mcc_valorjuros,0)+coalesce(mcc_valormulta,0)-coalesce(mcc_valordesconto,0)) as Valor_RealizadoSaida  
                                from MovimentoContaCorrente  
                                inner join Local on (MovimentoContaCorrente.loc_id = Local.loc_id)  
                                inner join ContaGerencial on (MovimentoContaCorrente.ctg_id = ContaGerencial.ctg_id)
                                where Local.emp_id = {2} and MovimentoContaCorrente.mcc_entradasaida = 1 and EXTRACT(YEAR FROM cast(MovimentoContaCorrente.mcc_dataHora as date))  
                                between EXTRACT(YEAR FROM cast({0} as date)) and EXTRACT(YEAR FROM cast({1} as date)) and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and EXTRACT(YEAR FROM cast(orig.mcc_dataHora as date)) between EXTRACT(YEAR FROM cast({0} as date)) and EXTRACT(YEAR FROM cast({1} as date)))  
                                group by Local.emp_id, MovimentoContaCorrente.loc_id, MovimentoContaCorrente.ctg_id, ContaGerencial.ctg_descricao
                                
                                 ) x  group by CodigoEmpresa, CodigoLocal, DataInicial, DataFinal, CodigoContaGerencial, DescricaoContaGerencial";
        }

        #endregion

        #region FluxoCaixa

        /// <summary>
        /// Returns query text for a company-wide summary per location over an exact range of days,
        /// with {2} as the company. {0} and {1} are compared directly with the due date or movement
        /// date cast to date, so they must be literals the database can compare with a date, and
        /// between makes both ends inclusive. Unlike the yearly variants, it returns the location's
        /// description instead of date columns.
        /// </summary>
        public string FluxoCaixaSinteticoLocalDiario(List<object> parametros)
        {
            // Only locations with at least one non-reversed installment due, or movement made,
            // within the range appear; other locations of the company get no row. cpr_pagarreceber
            // 1 feeds ProvisaoReceber and 0 feeds ProvisaoPagar, each summing prc_valor of the
            // matching installments. Movement totals add juros and multa to mcc_valor and subtract
            // desconto, with nulls counted as zero. A movement is skipped when it is marked
            // reversed, or when the original movement it reverses falls in the same range.
            return @"select CodigoEmpresa, CodigoLocal, NomeLocal,
                    sum(Valor_ProvisaoReceber) as Valor_ProvisaoReceber,
                    sum(Valor_ProvisaoPagar) as Valor_ProvisaoPagar, 
                    sum(Valor_RealizadoEntrada) as Valor_RealizadoEntrada, 
                    sum(Valor_RealizadoSaida) as Valor_RealizadoSaida 
                    from (select Local.emp_id as CodigoEmpresa, ContaPagarReceber.loc_id as CodigoLocal, Local.loc_descricao as NomeLocal,
                    sum(prc_valor) as Valor_ProvisaoReceber, 
                    sum(0) as Valor_ProvisaoPagar, 
                    sum(0) as Valor_RealizadoEntrada, 
                    sum(0) as Valor_RealizadoSaida, sum(0) as SaldoInicial, sum(0) as SaldoFinal
                    from ContaPagarReceber 
                    inner join Parcela on (ContaPagarReceber.cpr_id = Parcela.cpr_id) 
                    inner join Local on (ContaPagarReceber.loc_id = Local.loc_id) 
                    where Local.emp_id = {2} and ContaPagarReceber.cpr_pagarreceber = 1 
                    and cast(Parcela.prc_datavencimento as date) between {0} and {1}
                    and Parcela.prc_estornado = false and ContaPagarReceber.cpr_estornado = false 
                    group by Local.emp_id, ContaPagarReceber.loc_id, Local.loc_descricao

                    UNION

                    select Local.emp_id as CodigoEmpresa, ContaPagarReceber.loc_id as CodigoLocal,  Local.loc_descricao as NomeLocal,
                    sum(0) as Valor_ProvisaoReceber, 
                    sum(prc_valor) as  Valor_ProvisaoPagar, 
                    sum(0) as Valor_RealizadoEntrada, 
                    sum(0) as Valor_RealizadoSaida, sum(0) as SaldoInicial, sum(0) as SaldoFinal
                    from ContaPagarReceber 
                    inner join Parcela on (ContaPagarReceber.cpr_id = Parcela.cpr_id) 
                    inner join Local on (ContaPagarReceber.loc_id = Local.loc_id) 
                    where Local.emp_id = {2} and ContaPagarReceber.cpr_pagarreceber=0 
                    and cast(Parcela.prc_datavencimento as date) between {0} and {1}
                    and Parcela.prc_estornado = false and ContaPagarReceber.cpr_estornado = false 
                    group by Local.emp_id, ContaPagarReceber.loc_id, Local.loc_descricao
                    
                    UNION

                    select Local.emp_id as CodigoEmpresa, MovimentoContaCorrente.loc_id as CodigoLocal, Local.loc_descricao as NomeLocal,
                    sum(0) as Valor_ProvisaoReceber, 
                    sum(0) as Valor_ProvisaoPagar, 
                    sum(coalesce(mcc_valor,0)+coalesce(mcc_valorjuros,0)+coalesce(mcc_valormulta,0)-coalesce(mcc_valordesconto,0)) as Valor_RealizadoEntrada, 
                    sum(0) as Valor_RealizadoSaida, sum(0) as SaldoInicial, sum(0) as SaldoFinal
                    from MovimentoContaCorrente 
                    inner join Local on (MovimentoContaCorrente.loc_id = Local.loc_id) 
                    where Local.emp_id = {2} and MovimentoContaCorrente.mcc_entradasaida = 2 
                    and cast(MovimentoContaCorrente.mcc_dataHora as date) between {0} and {1}
                    and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and cast(orig.mcc_dataHora as date) between {0} and {1}) 
                    group by Local.emp_id, MovimentoContaCorrente.loc_id, Local.loc_descricao
                    
                    UNION 

                    select Local.emp_id as CodigoEmpresa, MovimentoContaCorrente.loc_id as CodigoLocal, Local.loc_descricao as NomeLocal,
                    sum(0) as Valor_ProvisaoReceber,
                    sum(0) as  Valor_ProvisaoPagar,
                    sum(0) as Valor_RealizadoEntrada,
                    sum(coalesce(mcc_valor,0)+coalesce(mcc_valorjuros,0)+coalesce(mcc_valormulta,0)-coalesce(mcc_valordesconto,0)) as Valor_RealizadoSaida, sum(0) as SaldoInicial, sum(0) as SaldoFinal
                    from MovimentoContaCorrente
                    inner join Local on (MovimentoContaCorrente.loc_id = Local.loc_id)
                    where Local.emp_id = {2} and MovimentoContaCorrente.mcc_entradasaida = 1
                    and cast(MovimentoContaCorrente.mcc_dataHora as date) between {0} and {1}
                    and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and cast(orig.mcc_dataHora as date) between {0} and {1})
                    group by Local.emp_id, MovimentoContaCorrente.loc_id, Local.loc_descricao
                    
                    ) x 
                    group by CodigoEmpresa, CodigoLocal, NomeLocal";
        }
        #endregion

    }
}
