/*
 * Each method forwards an id to a new ContaPagarReceberRepository and returns the
 * spPlanoContaCodigoAplicacaoFinanceiroResult list it gives back, unchanged. No state is shared
 * between calls, and no call order is needed.
 */
using MelbeTro;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using System.Collections.Generic;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using MelbeTro.Data;
using MelbeTro.Agents;

namespace MelbeTro.Application
{
    public partial class ContasPagarReceberAppService: EntidadeDownloadAppService, IContasPagarReceberAppService
    {
        public IList<spPlanoContaCodigoAplicacaoFinanceiroResult> GetModelPlanoContaCodigoAplicacaoFinanceiro(long idPlanoCodigoAplicacao)
        {
            // A new repository is made for each call and is not kept afterwards.
            var repository = new ContaPagarReceberRepository();

            var response = repository.GetModelPlanoContaCodigoAplicacaoFinanceiro(idPlanoCodigoAplicacao);

            return response;
        }

        public IList<spPlanoContaCodigoAplicacaoFinanceiroResult> GetModelPlanoContaCodigoAplicacaoFinanceiroFilho(long idPlanoCodigoAplicacaoPai)
        {
            var repository = new ContaPagarReceberRepository();

            // Uses the repository's Filho query, not the single-id query used above.
            var response = repository.GetModelPlanoContaCodigoAplicacaoFinanceiroFilho(idPlanoCodigoAplicacaoPai);

            return response;
        }


        public IList<spPlanoContaCodigoAplicacaoFinanceiroResult> GetPlanoContaCodigoAplicacaoRetornoFinanceiroByFilter(long idPlanoCodigoAplicacao)
        {
            var repository = new ContaPagarReceberRepository();

            // This is the same repository call as GetModelPlanoContaCodigoAplicacaoFinanceiro, so
            // both methods return the same list for the same id. No filter beyond the id is
            // applied.
            var response = repository.GetModelPlanoContaCodigoAplicacaoFinanceiro(idPlanoCodigoAplicacao);

            return response;
        }
       public IList<spPlanoContaCodigoAplicacaoFinanceiroResult> GetPlanoContaCodigoAplicacaoFilhoRetornoFinanceiroByFilter(long idPlanoCodigoAplicacao)
        {
            var repository = new ContaPagarReceberRepository();

            // Calls the same Filho query as GetModelPlanoContaCodigoAplicacaoFinanceiroFilho and
            // passes this id as its argument.
            var response = repository.GetModelPlanoContaCodigoAplicacaoFinanceiroFilho(idPlanoCodigoAplicacao);

            return response;
        }
    }
}
