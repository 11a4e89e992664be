/*
 * Builds SQL text templates for cash-flow reports: daily, weekly or fortnightly, and monthly. Each
 * is returned as a string whose numbered placeholders the caller replaces before running it. Every
 * template unions four branches: non-reversed Parcela rows due in the range, split by
 * cpr_pagarreceber into Valor_ProvisaoReceber and Valor_ProvisaoPagar, and MovimentoContaCorrente
 * rows in the range, split by mcc_entradasaida into Valor_RealizadoEntrada and
 * Valor_RealizadoSaida. Each branch sums into one value column and writes zero to the other three,
 * so the outer group by and sum fold the branches into one row per key. No method reads its list
 * argument or keeps state, so call order does not matter.
 */
using MelbeTro.Domain.Interfaces.Application;
using System.Collections.Generic;

namespace MelbeTro.Application
{
    public partial class FluxoCaixaAppService : IFluxoCaixaAppService
    {        
        /// <summary>
        /// Returns the daily detail query. {0} and {1} are the inclusive date bounds and are placed
        /// without a cast, so the text put in them must already be a date expression. {2} is the
        /// company id. Nothing filters by location, so every location of the company appears, with
        /// one row per location, day, ContaGerencial account and category. A day is a Parcela's due
        /// date or the date part of mcc_dataHora, so movements at 09:00 and 17:00 on the same day
        /// share a row. Here the reversal check uses {0} and {1} themselves.
        /// </summary>
        public string BuscaFluxoCaixaDiarioLocalAnalitico(List<object> parametrosSql)
        {
            // Each branch inner-joins ContaGerencial and CategoriaContaGerencial, so a row whose
            // account or category has no match counts in no column. Provisions filter only on
            // prc_estornado and cpr_estornado, not on any payment field, so an installment counts
            // in its provision column whether or not it was settled. The realized value is
            // mcc_valor + mcc_valorjuros + mcc_valormulta - mcc_valordesconto, with each null read
            // as zero: 100, null, 2 and 10 give 92. A movement is skipped unless mcc_estornado is
            // false, and also when its mcc_movimentoestornado names a movement dated inside
            // {0}..{1}. One that names a movement dated outside that range still counts.
            string SQLReceber =
                          "select CodigoEmpresa, CodigoLocal, DataPgtoVencimento, CodigoContaGerencial, DescricaoContaGerencial,\r\n" +
                          "                                CodigoCategoria, DescricaoCategoria, ReceitaDespesaCategoria,\r\n" +
                          "                                sum(Valor_ProvisaoReceber) as Valor_ProvisaoReceber, \r\n" +
                          "                                sum(Valor_ProvisaoPagar) as Valor_ProvisaoPagar,\r\n" +
                          "                                sum(Valor_RealizadoEntrada) as Valor_RealizadoEntrada, \r\n" +
                          "                                sum(Valor_RealizadoSaida) as Valor_RealizadoSaida\r\n" +
                          "                                from (select Local.emp_id as CodigoEmpresa, ContaPagarReceber.loc_id as CodigoLocal, \r\n" +
                          "                                cast(Parcela.prc_datavencimento as date) as DataPgtoVencimento, \r\n" +
                          "                                ContaPagarReceber.ctg_id as CodigoContaGerencial, ContaGerencial.ctg_descricao as DescricaoContaGerencial,\r\n" +
                          "                                CategoriaContaGerencial.ctc_id as CodigoCategoria, CategoriaContaGerencial.ctc_descricao as DescricaoCategoria,\r\n" +
                          "\t\t\t\t\t             CategoriaContaGerencial.ctc_receitadespesa as ReceitaDespesaCategoria,      \r\n" +
                          "                                sum(prc_valor) as Valor_ProvisaoReceber,\r\n" +
                          "                                sum(0) as Valor_ProvisaoPagar, \r\n" +
                          "                                sum(0) as Valor_RealizadoEntrada,\r\n" +
                          "                                sum(0) as Valor_RealizadoSaida\r\n" +
                          "                                from ContaPagarReceber\r\n" +
                          "                                inner join Parcela on (ContaPagarReceber.cpr_id = Parcela.cpr_id)\r\n" +
                          "                                inner join Local on (ContaPagarReceber.loc_id = Local.loc_id)\r\n" +
                          "                                inner join ContaGerencial on (ContaPagarReceber.ctg_id = ContaGerencial.ctg_id)\r\n" +
                          "\t\t\t\t\t            inner join CategoriaContaGerencial on(ContaGerencial.ctc_id = CategoriaContaGerencial.ctc_id)\r\n" +
                          "                                where Local.emp_id = {2} and ContaPagarReceber.cpr_pagarreceber = 1\r\n" +
                          "                                and cast(Parcela.prc_datavencimento as date) between {0} and {1}\r\n" +
                          "                                and Parcela.prc_estornado = false and ContaPagarReceber.cpr_estornado = false\r\n" +
                          "                                group by Local.emp_id, ContaPagarReceber.loc_id, ContaPagarReceber.ctg_id, ContaGerencial.ctg_descricao, \r\n" +
                          "                                cast(Parcela.prc_datavencimento as date), CategoriaContaGerencial.ctc_id, \r\n" +
                          "                                CategoriaContaGerencial.ctc_descricao, CategoriaContaGerencial.ctc_receitadespesa \r\n" +
                          "                                \r\n" +
                          "                                UNION\r\n" +
                          "                                                    \r\n" +
                          "                                select Local.emp_id as CodigoEmpresa, ContaPagarReceber.loc_id as CodigoLocal, \r\n" +
                          "                                cast(Parcela.prc_datavencimento as date) as DataPgtoVencimento, ContaPagarReceber.ctg_id as CodigoContaGerencial, \r\n" +
                          "                                ContaGerencial.ctg_descricao as DescricaoContaGerencial,  CategoriaContaGerencial.ctc_id as CodigoCategoria,\r\n" +
                          "\t\t\t\t\t            CategoriaContaGerencial.ctc_descricao as DescricaoCategoria,\r\n" +
                          "\t\t\t\t\t            CategoriaContaGerencial.ctc_receitadespesa as ReceitaDespesaCategoria,\r\n" +
                          "                                sum(0) as Valor_ProvisaoReceber, \r\n" +
                          "                                sum(prc_valor) as  Valor_ProvisaoPagar,\r\n" +
                          "                                sum(0) as Valor_RealizadoEntrada,\r\n" +
                          "                                sum(0) as Valor_RealizadoSaida\r\n" +
                          "                                from ContaPagarReceber\r\n" +
                          "                                inner join Parcela on (ContaPagarReceber.cpr_id = Parcela.cpr_id)\r\n" +
                          "                                inner join Local on (ContaPagarReceber.loc_id = Local.loc_id)\r\n" +
                          "                                inner join ContaGerencial on (ContaPagarReceber.ctg_id = ContaGerencial.ctg_id)\r\n" +
                          "\t\t\t\t\t            inner join CategoriaContaGerencial on(ContaGerencial.ctc_id = CategoriaContaGerencial.ctc_id)\r\n" +
                          "                                where Local.emp_id = {2} and ContaPagarReceber.cpr_pagarreceber=0\r\n" +
                          "                                and cast(Parcela.prc_datavencimento as date) between {0} and {1}\r\n" +
                          "                                and Parcela.prc_estornado = false and ContaPagarReceber.cpr_estornado = false\r\n" +
                          "                                group by Local.emp_id, ContaPagarReceber.loc_id, ContaPagarReceber.ctg_id, ContaGerencial.ctg_descricao, cast(Parcela.prc_datavencimento as date),\r\n" +
                          "                                CategoriaContaGerencial.ctc_id, CategoriaContaGerencial.ctc_descricao, CategoriaContaGerencial.ctc_receitadespesa\r\n" +
                          "                                                    \r\n" +
                          "                                UNION\r\n" +
                          "                                \r\n" +
                          "                                select Local.emp_id as CodigoEmpresa, MovimentoContaCorrente.loc_id as CodigoLocal, \r\n" +
                          "                                cast(MovimentoContaCorrente.mcc_dataHora as date) as DataPgtoVencimento, MovimentoContaCorrente.ctg_id as CodigoContaGerencial,\r\n" +
                          "                                ContaGerencial.ctg_descricao as DescricaoContaGerencial, CategoriaContaGerencial.ctc_id as CodigoCategoria, \r\n" +
                          "\t\t\t\t\t\t        CategoriaContaGerencial.ctc_descricao as DescricaoCategoria, \r\n" +
                          "\t\t\t\t\t\t        CategoriaContaGerencial.ctc_receitadespesa as ReceitaDespesaCategoria,  \t\r\n" +
                          "                                sum(0) as Valor_ProvisaoReceber,\r\n" +
                          "                                sum(0) as  Valor_ProvisaoPagar, \r\n" +
                          "                                sum(coalesce(mcc_valor,0)+coalesce(mcc_valorjuros,0)+coalesce(mcc_valormulta,0)-coalesce(mcc_valordesconto,0)) as Valor_RealizadoEntrada,\r\n" +
                          "                                sum(0) as Valor_RealizadoSaida\r\n" +
                          "                                from MovimentoContaCorrente\r\n" +
                          "                                inner join Local on (MovimentoContaCorrente.loc_id = Local.loc_id)\r\n" +
                          "                                inner join ContaGerencial on (MovimentoContaCorrente.ctg_id = ContaGerencial.ctg_id)\r\n" +
                          "\t\t\t\t\t            inner join CategoriaContaGerencial on(ContaGerencial.ctc_id = CategoriaContaGerencial.ctc_id)\r\n" +
                          "                                where Local.emp_id = {2} and MovimentoContaCorrente.mcc_entradasaida = 2\r\n" +
                          "                                and cast(MovimentoContaCorrente.mcc_dataHora as date) between {0} and {1}\r\n" +
                          "                                and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and cast(orig.mcc_dataHora as date) between {0} and {1}) \r\n" +
                          "                                group by Local.emp_id, MovimentoContaCorrente.loc_id,\r\n" +
                          "                                cast(MovimentoContaCorrente.mcc_dataHora as date), MovimentoContaCorrente.ctg_id, ContaGerencial.ctg_descricao,\r\n" +
                          "                                CategoriaContaGerencial.ctc_id, CategoriaContaGerencial.ctc_descricao, CategoriaContaGerencial.ctc_receitadespesa\r\n" +
                          "                                                    \r\n" +
                          "                                UNION\r\n" +
                          "                                                    \r\n" +
                          "                                select Local.emp_id as CodigoEmpresa, MovimentoContaCorrente.loc_id as CodigoLocal, \r\n" +
                          "                                cast(MovimentoContaCorrente.mcc_dataHora as date) as DataPgtoVencimento, MovimentoContaCorrente.ctg_id as CodigoContaGerencial, \r\n" +
                          "                                ContaGerencial.ctg_descricao as DescricaoContaGerencial,  CategoriaContaGerencial.ctc_id as CodigoCategoria, \r\n" +
                          "\t\t\t\t                CategoriaContaGerencial.ctc_descricao as DescricaoCategoria, CategoriaContaGerencial.ctc_receitadespesa as ReceitaDespesaCategoria,\r\n" +
                          "                                sum(0) as Valor_ProvisaoReceber,\r\n" +
                          "                                sum(0) as  Valor_ProvisaoPagar, \r\n" +
                          "                                sum(0) as Valor_RealizadoEntrada,\r\n" +
                          "                                sum(coalesce(mcc_valor,0)+coalesce(mcc_valorjuros,0)+coalesce(mcc_valormulta,0)-coalesce(mcc_valordesconto,0)) as Valor_RealizadoSaida\r\n" +
                          "                                from MovimentoContaCorrente\r\n" +
                          "                                inner join Local on (MovimentoContaCorrente.loc_id = Local.loc_id)\r\n" +
                          "                                inner join ContaGerencial on (MovimentoContaCorrente.ctg_id = ContaGerencial.ctg_id)\r\n" +
                          "                                inner join CategoriaContaGerencial on (ContaGerencial.ctc_id = CategoriaContaGerencial.ctc_id)\r\n" +
                          "                                where Local.emp_id = {2} and MovimentoContaCorrente.mcc_entradasaida = 1\r\n" +
                          "                                and cast(MovimentoContaCorrente.mcc_dataHora as date) between {0} and {1}\r\n" +
                          "                                and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and cast(orig.mcc_dataHora as date) between {0} and {1}) \r\n" +
                          "                                group by Local.emp_id, MovimentoContaCorrente.loc_id,\r\n" +
                          "                                cast(MovimentoContaCorrente.mcc_dataHora as date), MovimentoContaCorrente.ctg_id, ContaGerencial.ctg_descricao,\r\n" +
                          "                                CategoriaContaGerencial.ctc_id, CategoriaContaGerencial.ctc_descricao, CategoriaContaGerencial.ctc_receitadespesa\r\n" +
                          "                    \r\n" +
                          "                                ) x\r\n" +
                          "                                group by CodigoEmpresa, CodigoLocal,  DataPgtoVencimento, CodigoContaGerencial, DescricaoContaGerencial,\r\n" +
                          "                                CodigoCategoria, DescricaoCategoria, ReceitaDespesaCategoria\r\n" +
                          "                                order by ReceitaDespesaCategoria desc, CodigoCategoria, CodigoContaGerencial, DataPgtoVencimento";
            // Rows come out with ReceitaDespesaCategoria descending, then category, account and
            // day. The union takes its column names from the first branch and matches the others
            // by position, so all four branches must keep the same column order. Each branch fills
            // a different value column, so UNION can merge rows from two branches only when both
            // of their sums are zero, and then the totals do not change. A key with no activity in
            // any branch yields no row rather than a row of zeros, so a day with no installments
            // or movements does not appear.
            return SQLReceber;
        }        
        /// <summary>
        /// Returns the weekly or fortnightly summary query for a single location. The same template
        /// serves both period lengths, because the length comes only from the bounds passed in {0}
        /// and {1}. The placeholders are {0} start date, {1} end date, {2} company id and {3}
        /// location id. The caller fills them. The parameter list is not read here.
        /// {7} and {8} are the whole report's range: a counter-entry whose original lies in it is left out.
        /// </summary>
        public string FluxoCaixaSemanalQuinzenalLocalSintetico(List<object> parametros)
        {
            #region "Sql Local Sintético" 

            // Only the first branch casts {0} and {1} to date in its select list, and the second
            // branch compares due dates with the bounds uncast, so the text put in {0} and {1}
            // must read as a date either way. Every branch filters on {3}, and the outer group by
            // runs over constant bounds, so the result holds at most one row. The
            // MovimentoContaCorrente branches join only Local, so movements count without needing
            // an account or category. If the caller fills the template with string.Format, it must
            // pass at least nine arguments, since {8} is the highest index, or a FormatException
            // is thrown.
            string SQL = "select CodigoEmpresa, CodigoLocal, cast(DataInicial as text) as DataInicial, cast(DataFinal as text) as DataFinal,\r\n" +
                         "                    sum(Valor_ProvisaoReceber) as Valor_ProvisaoReceber,\r\n" +
                         "                    sum(Valor_ProvisaoPagar) as Valor_ProvisaoPagar, \r\n" +
                         "                    sum(Valor_RealizadoEntrada) as Valor_RealizadoEntrada, \r\n" +
                         "                    sum(Valor_RealizadoSaida) as Valor_RealizadoSaida \r\n" +
                         "                    from (select Local.emp_id as CodigoEmpresa, ContaPagarReceber.loc_id as CodigoLocal, cast({0} as date)\r\n" +   //DataInicial
                         "                    as DataInicial, cast({1} as date) as DataFinal, \r\n" +                                                         //DataFinal
                         "                    sum(prc_valor) as Valor_ProvisaoReceber, \r\n" +
                         "                    sum(0) as Valor_ProvisaoPagar, \r\n" +
                         "                    sum(0) as Valor_RealizadoEntrada, \r\n" +
                         "                    sum(0) as Valor_RealizadoSaida \r\n" +
                         "                    from ContaPagarReceber \r\n" +
                         "                    inner join Parcela on (ContaPagarReceber.cpr_id = Parcela.cpr_id) \r\n" +
                         "                    inner join Local on (ContaPagarReceber.loc_id = Local.loc_id) \r\n" +
                         "                    where Local.emp_id = {2} and Local.loc_id = {3} and ContaPagarReceber.cpr_pagarreceber = 1 \r\n" +      //EmpresaId, LocalId
                         "                    and cast(Parcela.prc_datavencimento as date) between cast({0} as date) and cast({1} as date)\r\n" +        //DataInicial, DataFinal
                         "                    and Parcela.prc_estornado = false and ContaPagarReceber.cpr_estornado = false \r\n" +
                         "                    group by Local.emp_id, ContaPagarReceber.loc_id \r\n" +
                         "\r\n" +
                         "                    UNION\r\n" +
                         "\r\n" +
                         "                    select Local.emp_id as CodigoEmpresa, ContaPagarReceber.loc_id as CodigoLocal, {0}\r\n" +               //DataInicial
                         "                    as DataInicial, {1} as DataFinal, \r\n" +                                                                       //DataFinal
                         "                    sum(0) as Valor_ProvisaoReceber, \r\n" +
                         "                    sum(prc_valor) as  Valor_ProvisaoPagar, \r\n" +
                         "                    sum(0) as Valor_RealizadoEntrada, \r\n" +
                         "                    sum(0) as Valor_RealizadoSaida \r\n" +
                         "                    from ContaPagarReceber \r\n" +
                         "                    inner join Parcela on (ContaPagarReceber.cpr_id = Parcela.cpr_id) \r\n" +
                         "                    inner join Local on (ContaPagarReceber.loc_id = Local.loc_id) \r\n" +
                         "                    where Local.emp_id = {2} and Local.loc_id = {3} and ContaPagarReceber.cpr_pagarreceber=0 \r\n" +          //EmpresaId, LocalId
                         "                    and cast(Parcela.prc_datavencimento as date) between {0} and {1}\r\n" +                                  //DataInicial, DataFinal
                         "                    and Parcela.prc_estornado = false and ContaPagarReceber.cpr_estornado = false \r\n" +
                         "                    group by Local.emp_id, ContaPagarReceber.loc_id\r\n" +
                         "\r\n" +
                         "                    UNION\r\n" +
                         "\r\n" +
                         "                    select Local.emp_id as CodigoEmpresa, MovimentoContaCorrente.loc_id as CodigoLocal,{0}\r\n" +               //DataInicial
                         "                    as DataInicial, {1} as DataFinal,\r\n" +                                                                        //DataFinal
                         "                    sum(0) as Valor_ProvisaoReceber, \r\n" +
                         "                    sum(0) as  Valor_ProvisaoPagar, \r\n" +
                         "                    sum(coalesce(mcc_valor,0)+coalesce(mcc_valorjuros,0)+coalesce(mcc_valormulta,0)-coalesce(mcc_valordesconto,0)) as Valor_RealizadoEntrada, \r\n" +
                         "                    sum(0) as Valor_RealizadoSaida \r\n" +
                         "                    from MovimentoContaCorrente \r\n" +
                         "                    inner join Local on (MovimentoContaCorrente.loc_id = Local.loc_id) \r\n" +
                         "                    where Local.emp_id = {2} and Local.loc_id = {3} and MovimentoContaCorrente.mcc_entradasaida = 2 \r\n" +   //EmpresaId, LocalId
                         "                    and cast(MovimentoContaCorrente.mcc_dataHora as date) between cast({0} as date) and cast({1} as date)\r\n" +        //DataInicial, DataFinal
                         "                    and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and cast(orig.mcc_dataHora as date) between cast({7} as date) and cast({8} as date)) \r\n" +
                         "                    group by Local.emp_id, MovimentoContaCorrente.loc_id \r\n" +
                         "\r\n" +
                         "                    UNION \r\n" +
                         "\r\n" +
                         "                    select Local.emp_id as CodigoEmpresa, MovimentoContaCorrente.loc_id as CodigoLocal, {0}\r\n" +               //DataInicial
                         "                    as DataInicial, {1} as DataFinal,\r\n" +                                                                        //DataFinal
                         "                    sum(0) as Valor_ProvisaoReceber,\r\n" +
                         "                    sum(0) as  Valor_ProvisaoPagar,\r\n" +
                         "                    sum(0) as Valor_RealizadoEntrada,\r\n" +
                         "                    sum(coalesce(mcc_valor,0)+coalesce(mcc_valorjuros,0)+coalesce(mcc_valormulta,0)-coalesce(mcc_valordesconto,0)) as Valor_RealizadoSaida\r\n" +
                         "                    from MovimentoContaCorrente\r\n" +
                         "                    inner join Local on (MovimentoContaCorrente.loc_id = Local.loc_id)\r\n" +
                         "                    where Local.emp_id = {2} and Local.loc_id = {3} and MovimentoContaCorrente.mcc_entradasaida = 1\r\n" +  //EmpresaId, LocalId
                         "                    and cast(MovimentoContaCorrente.mcc_dataHora as date) between cast({0} as date) and cast({1} as date)\r\n" +//DataInicial, DataFinal
                         "                    and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and cast(orig.mcc_dataHora as date) between cast({7} as date) and cast({8} as date))\r\n" +
                         "                    group by Local.emp_id, MovimentoContaCorrente.loc_id\r\n" +
                         "\r\n" +
                         "                    ) x \r\n" +
                         "                    group by CodigoEmpresa, CodigoLocal, DataInicial, DataFinal";
            #endregion

            // The template goes back unfilled. When nothing matches, every branch returns no row,
            // so the whole query returns no row rather than one holding zero totals, and the
            // bounds it would have echoed are not returned either.
            return SQL;
        }
        /// <summary>
        /// Returns the weekly or fortnightly detail query. It filters on company {2} only and never
        /// on a location, so every location of the company appears, with one row per location and
        /// ContaGerencial account. No placeholder above {2} is used, so three format arguments are
        /// enough. Unlike the summary query, the reversal check here uses {0} and {1}, the period
        /// itself, so a counter-entry is dropped only when its original falls in the same period.
        /// The list argument is not read.
        /// </summary>
        public string FluxoCaixaSemanalQuinzenalLocalAnalitico(List<object> parametros)
        {
            #region "Sql Local Analítico" 

            // Every branch casts the bounds to date, and the outer select formats them with
            // to_char as DD/MM/YYYY text: day and month with two digits each, then the four-digit
            // year. The summary queries return the bounds through cast as text instead. Only the
            // first branch aliases DescricaoContaGerencial, which is enough because the union
            // names its columns from the first branch and matches the rest by position. Movements
            // join ContaGerencial but not CategoriaContaGerencial, so a missing category does not
            // drop them, while a missing account does.
            string SQL = "select CodigoEmpresa, CodigoLocal, to_char(cast(DataInicial as date),'DD/MM/YYYY') as DataInicial,\r\n" +
                         "                    to_char(cast(DataFinal as date),'DD/MM/YYYY') as DataFinal\r\n" +
                         "                    , CodigoContaGerencial, DescricaoContaGerencial,\r\n" +
                         "                    sum(Valor_ProvisaoReceber) as Valor_ProvisaoReceber,\r\n" +
                         "                    sum(Valor_ProvisaoPagar) as Valor_ProvisaoPagar, \r\n" +
                         "                    sum(Valor_RealizadoEntrada) as Valor_RealizadoEntrada, \r\n" +
                         "                    sum(Valor_RealizadoSaida) as Valor_RealizadoSaida \r\n" +
                         "                    from (select Local.emp_id as CodigoEmpresa, ContaPagarReceber.loc_id as CodigoLocal, cast({0} as date)\r\n" +   //DataInicial
                         "                    as DataInicial, cast({1} as date) as DataFinal, ContaPagarReceber.ctg_id as CodigoContaGerencial,\r\n" +        //DataFinal
                         "\t\t\t\t\tContaGerencial.ctg_descricao as DescricaoContaGerencial,\r\n" +
                         "                    sum(prc_valor) as Valor_ProvisaoReceber, \r\n" +
                         "                    sum(0) as Valor_ProvisaoPagar, \r\n" +
                         "                    sum(0) as Valor_RealizadoEntrada, \r\n" +
                         "                    sum(0) as Valor_RealizadoSaida \r\n" +
                         "                    from ContaPagarReceber \r\n" +
                         "                    inner join Parcela on (ContaPagarReceber.cpr_id = Parcela.cpr_id) \r\n" +
                         "                    inner join Local on (ContaPagarReceber.loc_id = Local.loc_id) \r\n" +
                         "                    inner join ContaGerencial on (ContaPagarReceber.ctg_id = ContaGerencial.ctg_id)\r\n" +
                         "                    where Local.emp_id = {2} and ContaPagarReceber.cpr_pagarreceber = 1 \r\n" +                                        //EmpresaId
                         "                    and cast(Parcela.prc_datavencimento as date) between cast({0} as date) and cast({1} as date)\r\n" +                 //DataInicial, DataFinal
                         "                    and Parcela.prc_estornado = false and ContaPagarReceber.cpr_estornado = false \r\n" +
                         "                    group by Local.emp_id, ContaPagarReceber.loc_id, ContaPagarReceber.ctg_id, ContaGerencial.ctg_descricao\r\n" +
                         "\r\n" +
                         "                    UNION\r\n" +
                         "\r\n" +
                         "                    select Local.emp_id as CodigoEmpresa, ContaPagarReceber.loc_id as CodigoLocal, cast({0} as date)\r\n" +               //DataInicial
                         "                    as DataInicial, cast({1} as date) as DataFinal, ContaPagarReceber.ctg_id as CodigoContaGerencial,\r\n" +            //DataFinal
                         "\t\t\t\t\tContaGerencial.ctg_descricao,\r\n" +
                         "                    sum(0) as Valor_ProvisaoReceber, \r\n" +
                         "                    sum(prc_valor) as  Valor_ProvisaoPagar, \r\n" +
                         "                    sum(0) as Valor_RealizadoEntrada, \r\n" +
                         "                    sum(0) as Valor_RealizadoSaida \r\n" +
                         "                    from ContaPagarReceber \r\n" +
                         "                    inner join Parcela on (ContaPagarReceber.cpr_id = Parcela.cpr_id) \r\n" +
                         "                    inner join Local on (ContaPagarReceber.loc_id = Local.loc_id) \r\n" +
                         "                    inner join ContaGerencial on (ContaPagarReceber.ctg_id = ContaGerencial.ctg_id)\r\n" +
                         "                    where Local.emp_id = {2} and ContaPagarReceber.cpr_pagarreceber=0 \r\n" +                                           //EmpresaId
                         "                    and cast(Parcela.prc_datavencimento as date) between cast({0} as date) and cast({1} as date)\r\n" +                  //DataInicial, DataFinal
                         "                    and Parcela.prc_estornado = false and ContaPagarReceber.cpr_estornado = false \r\n" +
                         "                    group by Local.emp_id, ContaPagarReceber.loc_id, ContaPagarReceber.ctg_id, ContaGerencial.ctg_descricao\r\n" +
                         "\r\n" +
                         "                    UNION\r\n" +
                         "\r\n" +
                         "                    select Local.emp_id as CodigoEmpresa, MovimentoContaCorrente.loc_id as CodigoLocal, cast({0} as date)\r\n" +               //DataInicial
                         "                    as DataInicial, cast({1} as date) as DataFinal, MovimentoContaCorrente.ctg_id as CodigoContaGerencial, \r\n" +      //DataFinal
                         "\t\t\t\t\tContaGerencial.ctg_descricao,\r\n" +
                         "                    sum(0) as Valor_ProvisaoReceber, \r\n" +
                         "                    sum(0) as  Valor_ProvisaoPagar, \r\n" +
                         "                    sum(coalesce(mcc_valor,0)+coalesce(mcc_valorjuros,0)+coalesce(mcc_valormulta,0)-coalesce(mcc_valordesconto,0)) as Valor_RealizadoEntrada, \r\n" +
                         "                    sum(0) as Valor_RealizadoSaida \r\n" +
                         "                    from MovimentoContaCorrente \r\n" +
                         "                    inner join Local on (MovimentoContaCorrente.loc_id = Local.loc_id) \r\n" +
                         "                    inner join ContaGerencial on (MovimentoContaCorrente.ctg_id = ContaGerencial.ctg_id)\r\n" +
                         "                    where Local.emp_id = {2} and MovimentoContaCorrente.mcc_entradasaida = 2 \r\n" +                                     //EmpresaId
                         "                    and cast(MovimentoContaCorrente.mcc_dataHora as date) between cast({0} as date) and cast({1} as date)\r\n" +          //DataInicial, DataFinal
                         "                    and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and cast(orig.mcc_dataHora as date) between cast({0} as date) and cast({1} as date)) \r\n" +
                         "                    group by Local.emp_id, MovimentoContaCorrente.loc_id, MovimentoContaCorrente.ctg_id, ContaGerencial.ctg_descricao\r\n" +
                         "\r\n" +
                         "                    UNION \r\n" +
                         "\r\n" +
                         "                    select Local.emp_id as CodigoEmpresa, MovimentoContaCorrente.loc_id as CodigoLocal, cast({0} as date)\r\n" +               //DataInicial
                         "                    as DataInicial, cast({1} as date) as DataFinal, MovimentoContaCorrente.ctg_id as CodigoContaGerencial, \r\n" +      //DataFinal
                         "\t\t\t\t    ContaGerencial.ctg_descricao,\r\n" +
                         "                    sum(0) as Valor_ProvisaoReceber,\r\n" +
                         "                    sum(0) as  Valor_ProvisaoPagar,\r\n" +
                         "                    sum(0) as Valor_RealizadoEntrada,\r\n" +
                         "                    sum(coalesce(mcc_valor,0)+coalesce(mcc_valorjuros,0)+coalesce(mcc_valormulta,0)-coalesce(mcc_valordesconto,0)) as Valor_RealizadoSaida\r\n" +
                         "                    from MovimentoContaCorrente\r\n" +
                         "                    inner join Local on (MovimentoContaCorrente.loc_id = Local.loc_id)\r\n" +
                         "                    inner join ContaGerencial on (MovimentoContaCorrente.ctg_id = ContaGerencial.ctg_id)\r\n" +
                         "                    where Local.emp_id = {2} and MovimentoContaCorrente.mcc_entradasaida = 1\r\n" +                                     //EmpresaId
                         "                    and cast(MovimentoContaCorrente.mcc_dataHora as date) between cast({0} as date) and cast({1} as date)\r\n" +       //DataInicial, DataFinal
                         "                    and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and cast(orig.mcc_dataHora as date) between cast({0} as date) and cast({1} as date))\r\n" +
                         "                    group by Local.emp_id, MovimentoContaCorrente.loc_id, MovimentoContaCorrente.ctg_id, ContaGerencial.ctg_descricao\r\n" +
                         "\r\n" +
                         "                    ) x \r\n" +
                         "                    group by CodigoEmpresa, CodigoLocal, DataInicial, DataFinal, CodigoContaGerencial, DescricaoContaGerencial";
            #endregion

            // The outer group by includes the constant bounds, so they add no split. Each location
            // and account gets one row whose four columns hold its provision and realized sums for
            // the period. An account with no installments or movements in the period is absent
            // rather than listed with zeros.
            return SQL;
        }

        /// <summary>
        /// Returns the monthly summary query for one location. The placeholders are {0} start date,
        /// {1} end date, {2} company id and {3} location id. The caller fills them. The parameter
        /// list is not read here.
        /// {7} and {8} are the whole report's range: a counter-entry whose original lies in it is left out.
        /// </summary>
        public string BuscaFluxoCaixaMensalLocalSintetico(List<object> parametros)
        { 
            #region "Local Mensal Sintético"

            // The bounds {0} and {1} go into both the select list and the date filters with no
            // cast, and the outer select turns DataInicial and DataFinal into text, so the bounds
            // come back however the database renders the substituted values. Due dates and
            // mcc_dataHora are cast to date before the inclusive between, so a movement at 23:59
            // on the day given in {1} still counts. Every branch filters on {3}, which gives at
            // most one row. As in the weekly summary, movements join only Local, and provisions
            // ignore whether an installment was paid.
            string SQL =
                         "select CodigoEmpresa, CodigoLocal, cast(DataInicial as text) as DataInicial, cast(DataFinal as text) as DataFinal,\r\n" +
                         "                                sum(Valor_ProvisaoReceber) as Valor_ProvisaoReceber,  \r\n" +
                         "                                sum(Valor_ProvisaoPagar) as Valor_ProvisaoPagar,  \r\n" +
                         "                                sum(Valor_RealizadoEntrada) as Valor_RealizadoEntrada,  \r\n" +
                         "                                sum(Valor_RealizadoSaida) as Valor_RealizadoSaida  \r\n" +
                         "                                from (select Local.emp_id as CodigoEmpresa, ContaPagarReceber.loc_id as CodigoLocal, {0} as DataInicial, {1} as DataFinal,  \r\n" +
                         "                                sum(prc_valor) as Valor_ProvisaoReceber,  \r\n" +
                         "                                sum(0) as Valor_ProvisaoPagar,  sum(0) as Valor_RealizadoEntrada,  \r\n" +
                         "                                sum(0) as Valor_RealizadoSaida  \r\n" +
                         "                                from ContaPagarReceber  inner join Parcela on (ContaPagarReceber.cpr_id = Parcela.cpr_id)  \r\n" +
                         "                                inner join Local on (ContaPagarReceber.loc_id = Local.loc_id)  \r\n" +
                         "                                where Local.emp_id = {2} and Local.loc_id = {3} and ContaPagarReceber.cpr_pagarreceber = 1 \r\n" +
                         "                                and cast(Parcela.prc_datavencimento as date) between {0} and  {1} and Parcela.prc_estornado = false \r\n" +
                         "                                and ContaPagarReceber.cpr_estornado = false  group by Local.emp_id, ContaPagarReceber.loc_id\r\n" +
                         "                                UNION  \r\n" +
                         "                                select Local.emp_id as CodigoEmpresa, ContaPagarReceber.loc_id as CodigoLocal, {0} as DataInicial, \r\n" +
                         "                                {1} as DataFinal,  sum(0) as Valor_ProvisaoReceber,  sum(prc_valor) as  Valor_ProvisaoPagar,  \r\n" +
                         "                                sum(0) as Valor_RealizadoEntrada,  sum(0) as Valor_RealizadoSaida  from ContaPagarReceber  \r\n" +
                         "                                inner join Parcela on (ContaPagarReceber.cpr_id = Parcela.cpr_id)  \r\n" +
                         "                                inner join Local on (ContaPagarReceber.loc_id = Local.loc_id)  \r\n" +
                         "                                where Local.emp_id = {2} and Local.loc_id = {3} and ContaPagarReceber.cpr_pagarreceber=0  and cast(Parcela.prc_datavencimento as date) \r\n" +
                         "                                between {0} and {1} and Parcela.prc_estornado = false and ContaPagarReceber.cpr_estornado = false  \r\n" +
                         "                                group by Local.emp_id, ContaPagarReceber.loc_id\r\n" +
                         "                                UNION\r\n" +
                         "                                select Local.emp_id as CodigoEmpresa, MovimentoContaCorrente.loc_id as CodigoLocal, {0} as DataInicial, {1} as DataFinal, \r\n" +
                         "                                sum(0) as Valor_ProvisaoReceber,  \r\n" +
                         "                                sum(0) as  Valor_ProvisaoPagar,  \r\n" +
                         "                                sum(coalesce(mcc_valor,0)+coalesce(mcc_valorjuros,0)+coalesce(mcc_valormulta,0)-coalesce(mcc_valordesconto,0)) as Valor_RealizadoEntrada,  \r\n" +
                         "                                sum(0) as Valor_RealizadoSaida  \r\n" +
                         "                                from MovimentoContaCorrente  \r\n" +
                         "                                inner join Local on (MovimentoContaCorrente.loc_id = Local.loc_id)  \r\n" +
                         "                                where Local.emp_id = {2} and Local.loc_id = {3} and \r\n" +
                         "                                MovimentoContaCorrente.mcc_entradasaida = 2  and cast(MovimentoContaCorrente.mcc_dataHora as date) between {0}\r\n" +
                         "                                and {1} and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and cast(orig.mcc_dataHora as date) between {7} and {8})  \r\n" +
                         "                                group by Local.emp_id, MovimentoContaCorrente.loc_id\r\n" +
                         "                                UNION  \r\n" +
                         "                                select Local.emp_id as CodigoEmpresa, MovimentoContaCorrente.loc_id as CodigoLocal, {0} as DataInicial, {1} as DataFinal,  \r\n" +
                         "                                sum(0) as Valor_ProvisaoReceber,  \r\n" +
                         "                                sum(0) as  Valor_ProvisaoPagar,  \r\n" +
                         "                                sum(0) as Valor_RealizadoEntrada,  \r\n" +
                         "                                sum(coalesce(mcc_valor,0)+coalesce(mcc_valorjuros,0)+coalesce(mcc_valormulta,0)-coalesce(mcc_valordesconto,0)) as Valor_RealizadoSaida  \r\n" +
                         "                                from MovimentoContaCorrente  \r\n" +
                         "                                inner join Local on (MovimentoContaCorrente.loc_id = Local.loc_id)  \r\n" +
                         "                                where Local.emp_id = {2} and Local.loc_id = {3} and MovimentoContaCorrente.mcc_entradasaida = 1  and cast(MovimentoContaCorrente.mcc_dataHora as date) between {0} \r\n" +
                         "                                and {1} and MovimentoContaCorrente.mcc_estornado = false and not exists (select 1 from MovimentoContaCorrente orig where orig.mcc_id = MovimentoContaCorrente.mcc_movimentoestornado and cast(orig.mcc_dataHora as date) between {7} and {8}) \r\n" +
                         "                                group by Local.emp_id, MovimentoContaCorrente.loc_id\r\n" +
                         "                                \r\n" +
                         "                                 ) x  group by CodigoEmpresa, CodigoLocal, DataInicial, DataFinal";
            #endregion

            // Returns the template unfilled. An empty result, not a row of zeros, means the
            // location had no matching installments or movements in the range. Filling it with
            // string.Format takes at least nine arguments, because {8} is the highest index used.
            return SQL;
        }
    }
}
