/*
 * Returns the SQL for a weekly cash-flow report summed by management-account category for one
 * company and location. Four grouped branches are joined with UNION, each filling one measure
 * column and zeroing the rest: receivable instalments, payable instalments, current-account
 * inflows and outflows. The outer query then sums the four columns per category. The returned text
 * still carries placeholders: {0} and {1} bound the week, {2} is the company and {3} the location.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using MelbeTro.Domain.Interfaces.Application;

namespace MelbeTro.Application
{
    public partial class FluxoCaixaAppService : IFluxoCaixaAppService
    {
        //SEMANAL/CONSOLIDADO/SINTETICO
        // {7} and {8} are the whole report's range: a counter-entry whose original lies in it is left out.
        public string BuscaFluxoCaixaSemanalCategoriaSintetico(List<object> parametros)
        {
            // Instalments are taken by due date and movements by date, both cast to date so time
            // of day is ignored and both ends of BETWEEN count. Reversed rows are dropped.
            // Instalments with cpr_pagarreceber 1 feed ProvisaoReceber and those with 0 feed
            // ProvisaoPagar; movements with mcc_entradasaida 2 feed RealizadoEntrada and those
            // with 1 feed RealizadoSaida. A movement's value is valor+juros+multa−desconto with
            // nulls as zero, so 100+5+2−10 gives 97. Every branch row has a non-zero value in its
            // own column, so UNION's duplicate removal can only merge all-zero rows, which changes
            // no sum.
            return @"select CodigoEmpresa, CodigoLocal, cast(DataInicial as text) as DataInicial, cast(DataFinal as text) as DataFinal, CodigoCategoria, DescricaoCategoria, ReceitaDespesaCategoria,
                    sum(Valor_ProvisaoReceber) as Valor_ProvisaoReceber,
                    sum(Valor_ProvisaoPagar) as Valor_ProvisaoPagar, 
                    sum(Valor_RealizadoEntrada) as Valor_RealizadoEntrada, 
                    sum(Valor_RealizadoSaida) as Valor_RealizadoSaida 
                    from (select Local.emp_id as CodigoEmpresa, ContaPagarReceber.loc_id as CodigoLocal, {0} as DataInicial, {1} as DataFinal,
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
                    where Local.emp_id = {2} and Local.loc_id = {3} and ContaPagarReceber.cpr_pagarreceber = 1 
                    and cast(Parcela.prc_datavencimento as date) between {0} and {1}
                    and Parcela.prc_estornado = false and ContaPagarReceber.cpr_estornado = false 
                    group by Local.emp_id, ContaPagarReceber.loc_id, CategoriaContaGerencial.ctc_id, CategoriaContaGerencial.ctc_descricao, CategoriaContaGerencial.ctc_receitadespesa

                    UNION

                    select Local.emp_id as CodigoEmpresa, ContaPagarReceber.loc_id as CodigoLocal, {0} as DataInicial, {1} as DataFinal, 
                    CategoriaContaGerencial.ctc_id as CodigoCategoria, CategoriaContaGerencial.ctc_descricao as DescricaoCategoria, CategoriaContaGerencial.ctc_receitadespesa as ReceitaDespesaCategoria,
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
                    group by Local.emp_id, ContaPagarReceber.loc_id,  CategoriaContaGerencial.ctc_id, CategoriaContaGerencial.ctc_descricao, CategoriaContaGerencial.ctc_receitadespesa

                    UNION

                    select Local.emp_id as CodigoEmpresa, MovimentoContaCorrente.loc_id as CodigoLocal,{0} as DataInicial, {1} as DataFinal, 
                    CategoriaContaGerencial.ctc_id as CodigoCategoria, CategoriaContaGerencial.ctc_descricao as DescricaoCategoria, CategoriaContaGerencial.ctc_receitadespesa as ReceitaDespesaCategoria,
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
                    and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and cast(orig.mcc_dataHora as date) between {7} and {8}) 
                    group by Local.emp_id, MovimentoContaCorrente.loc_id, CategoriaContaGerencial.ctc_id, CategoriaContaGerencial.ctc_descricao, CategoriaContaGerencial.ctc_receitadespesa

                    UNION 

                    select Local.emp_id as CodigoEmpresa, MovimentoContaCorrente.loc_id as CodigoLocal, {0} as DataInicial, {1} as DataFinal,
                    CategoriaContaGerencial.ctc_id as CodigoCategoria, CategoriaContaGerencial.ctc_descricao as DescricaoCategoria, CategoriaContaGerencial.ctc_receitadespesa as ReceitaDespesaCategoria,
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
                    and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and cast(orig.mcc_dataHora as date) between {7} and {8})
                    group by Local.emp_id, MovimentoContaCorrente.loc_id, CategoriaContaGerencial.ctc_id, CategoriaContaGerencial.ctc_descricao, CategoriaContaGerencial.ctc_receitadespesa

                    ) x 
                    group by CodigoEmpresa, CodigoLocal, DataInicial, DataFinal, CodigoCategoria, DescricaoCategoria, ReceitaDespesaCategoria"
            ;
        }
    }

}
