/*
 * Reads a person's installment credit data for one company and location. CRMParcelasAReceber runs
 * a summary SQL query and then an average-delay SQL query. Both filter by company, location,
 * person and account inclusion date. It merges their scalar results into a new CrediarioDTO, and
 * fields keep zero or empty defaults when a query yields no row. ListarContasReceberPessoa queries
 * a person's accounts and loads the "Parcelas" relation for each one before returning the query.
 * Each method creates its own MelbeTroContext on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.ClienteCRM;
using System.Linq.Expressions;
using MelbeTro.Data.Context;

namespace MelbeTro.Application
{
    public partial class ContasPagarReceberAppService : EntidadeDownloadAppService, IContasPagarReceberAppService
    {
        /// <summary>
        /// Builds a credit summary: total and open installments as text, overdue and early-paid
        /// counts, and the average days between due date and last payment.
        /// </summary>
        public CrediarioDTO CRMParcelasAReceber(long codigoEmpresa, long codigoLocal, long codigoPessoa, DateTime? dataInicial = default, DateTime? dataFinal = default)
        {
            // The summary result is built from two separate SQL queries that run in sequence on
            // one repository over a single new MelbeTroContext, and both reuse the same parameter
            // list.
            RepositoryBase<CrediarioDTO> crediarioRepository = new RepositoryBase<CrediarioDTO>(new MelbeTroContext());

            var parcelasAReceber = new CrediarioDTO();

            // The list index is the SQL placeholder number: {0} company, {1} location, {2} person,
            // {3} start date, {4} end date. Both queries rely on this order, so the parameters
            // must not be reordered.
            var parametros = new List<object>();
            parametros.Add(codigoEmpresa);
            parametros.Add(codigoLocal);
            parametros.Add(codigoPessoa);

            // The start date is added as given, even when null; unlike the end date, it gets no
            // default.
            parametros.Add(dataInicial);
            // When no end date is given, DateTime.MaxValue is used, so the "between {3} and {4}"
            // filter has no practical upper bound on the inclusion date.
            if (!dataFinal.HasValue)
            {
                dataFinal = DateTime.MaxValue;
            }
            parametros.Add(dataFinal);

            // These defaults are what the returned DTO carries when the first or second query
            // returns no row.
            long codPessoa = 0;
            int? atrasadas = 0, adiantadas = 0;
            string totalParcelas = "";
            int? media = 0;

            // Grouping by Parcela.prc_id makes each CTE row describe one installment. The outer
            // query then sums these rows into text such as "10 (6 em Aberto)" for 10 installments
            // of which 4 have status 2. The overdue subquery counts this person's unreversed
            // installments at location {1} that are due before today and not in status 2. It
            // ignores the date range. The early subquery counts distinct installments with a
            // movement dated before the due date. It filters by person only, not by location or
            // date range.
            var stringDeComandoSql = @"with CRMParcelasAReceber as (
                                    select ContaPagarReceber.pes_id as CodigoPessoa,
                                       count(*) as Total_Parcelas,
                                       (select count(*) from Parcela as prc where prc_id = Parcela.prc_id and prc.prc_status = 2) as Total_Parcelas_Quitadas,
                                       (select distinct count (Parcela.prc_id)
                                           from Parcela
                                           inner join ContaPagarReceber as cpr on (Parcela.cpr_id = cpr.cpr_id)
                                           where cpr.loc_id = {1} and cpr.cpr_estornado = false and Parcela.prc_estornado = false
                                           and cast(Parcela.prc_datavencimento as date) < cast(now() as date)
                                           and ContaPagarReceber.pes_id = cpr.pes_id
                                           and Parcela.prc_status <> 2
                                       ) as Total_Parcelas_Atraso,
                                      (select count(distinct MovimentoContaCorrente.prc_id) from MovimentoContaCorrente
                                      inner join Parcela as prc on (prc.prc_id = MovimentoContaCorrente.prc_id)
                                      where MovimentoContaCorrente.prc_id is not null  and cast(MovimentoContaCorrente.mcc_dataHora as date) < cast(prc.prc_datavencimento as date)
                                      and MovimentoContaCorrente.pes_id = ContaPagarReceber.pes_id ) as Total_Parcelas_Adiantadas
                                    from Parcela
                                    inner join ContaPagarReceber on (Parcela.cpr_id = ContaPagarReceber.cpr_id)
                                    inner join Local on (ContaPagarReceber.loc_id = Local.loc_id)
                                    inner join Pessoa on (ContaPagarReceber.pes_id = Pessoa.pes_id) 
                                    where Local.emp_id = {0} and ContaPagarReceber.loc_id = {1} and ContaPagarReceber.cpr_estornado = false and Parcela.prc_estornado = false
                                    and ContaPagarReceber.pes_id = {2} and cast(ContaPagarReceber.cpr_datainclusao as date) between {3} and {4}
                                    group by Pessoa.pes_id, ContaPagarReceber.pes_id, ContaPagarReceber.cpr_id, Parcela.prc_id
                                    ) select CodigoPessoa, CONCAT(sum(Total_Parcelas), ' (', (sum(Total_Parcelas) - sum(Total_Parcelas_Quitadas)),' em Aberto)') as Total_Parcelas,  
                                      Total_Parcelas_Atraso, Total_Parcelas_Adiantadas
                                    from CRMParcelasAReceber
                                    GROUP by CodigoPessoa, Total_Parcelas, Total_Parcelas_Atraso, Total_Parcelas_Adiantadas";

            // Only the first row is used. The result is null when no installment matched the
            // filters, and the defaults then remain.
            parcelasAReceber = crediarioRepository.ComandoSql(stringDeComandoSql, parametros).FirstOrDefault();

            if (parcelasAReceber != null) {
                atrasadas = (Convert.ToInt32(parcelasAReceber.Total_Parcelas_Atraso));
                adiantadas = (Convert.ToInt32(parcelasAReceber.Total_Parcelas_Adiantadas));
                totalParcelas = parcelasAReceber.Total_Parcelas;
                // CodigoPessoa is taken from the query row. If no row matched, the returned DTO
                // carries 0 rather than the requested codigoPessoa.
                codPessoa = Convert.ToInt64(parcelasAReceber.CodigoPessoa);
            }

            // For each installment, dataQuitacao is the date of its most recent movement. The
            // query averages the day difference between that date and the due date and casts it to
            // an integer. For example, one installment paid 3 days late and one paid 1 day early
            // give (3 + -1) / 2 = 1. A negative average means payments come early on average.
            var stringDeComandoSqlAtraso = @"with CRMMediaAtrasoParcelas as (
                                            select distinct ContaPagarReceber.pes_id as CodigoPessoa, Parcela.prc_id as idParcela, cast(ContaPagarReceber.cpr_datainclusao as date) as dataEmissao,
	                                            cast(Parcela.prc_datavencimento as date) as dataVencimento, 
	                                            (select cast(MovimentoContaCorrente.mcc_dataHora as date) from MovimentoContaCorrente
	                                            inner join Parcela as prc on (MovimentoContaCorrente.prc_id = prc.prc_id)
	                                             where Parcela.prc_id = prc.prc_id order by MovimentoContaCorrente.mcc_dataHora desc limit 1
	                                            ) as dataQuitacao, 
	                                            Parcela.prc_status
	
                                            from Parcela
                                            left join ContaPagarReceber on (Parcela.cpr_id = ContaPagarReceber.cpr_id)
                                            inner join Local on (ContaPagarReceber.loc_id = Local.loc_id)
                                            inner join Pessoa on (ContaPagarReceber.pes_id = Pessoa.pes_id) 
                                            where Local.emp_id = {0} and ContaPagarReceber.loc_id = {1} and ContaPagarReceber.cpr_estornado = false and Parcela.prc_estornado = false 
                                            and ContaPagarReceber.pes_id = {2} and cast(ContaPagarReceber.cpr_datainclusao as date) between {3} and {4}
                                            ) select cast(avg(DATE(dataQuitacao)-DATE(dataVencimento)) as integer) MediaDiasAtraso 
                                            from CRMMediaAtrasoParcelas";
            // The same parameter list is reused, so {0} to {4} mean the same values as in the
            // first query.
            parcelasAReceber = crediarioRepository.ComandoSql(stringDeComandoSqlAtraso, parametros).FirstOrDefault();

            if (parcelasAReceber != null)
            {
                media = Convert.ToInt32(parcelasAReceber.MediaDiasAtraso);
            }

            // A fresh DTO is built because the second query selects only MediaDiasAtraso. Its row
            // cannot supply the fields read from the first query.
            parcelasAReceber = new CrediarioDTO {
                CodigoPessoa = codPessoa,
                Total_Parcelas_Adiantadas = adiantadas,
                Total_Parcelas_Atraso = atrasadas,
                Total_Parcelas = totalParcelas,
                MediaDiasAtraso = media
            };

            return parcelasAReceber;
        }

        /// <summary>
        /// Listar contas a receber de determinada pessoa
        /// </summary>
        /// <param name="codigoPessoa"></param>
        /// <returns>IQueryable</returns>
        public IQueryable<ContaPagarReceber> ListarContasReceberPessoa(long codigoPessoa)
        {
            ContaPagarReceberRepository contarepository = new ContaPagarReceberRepository(new MelbeTroContext());

            // The filter is only on pes_id. Every account linked to the person matches, whatever
            // its other properties.
            var conta = contarepository.Consultar(cr => (cr.pes_id == codigoPessoa));
            // Enumerating here runs the query and loads the "Parcelas" relation for each account
            // it returns.
            foreach (var c in conta)
            {
                contarepository.carregarDadosRelacionados(c,
                                                            "Parcelas");
            }

            // The query object is returned rather than a materialized list, so the caller's
            // enumeration runs against the context created above.
            return conta;
        }

    }
}
