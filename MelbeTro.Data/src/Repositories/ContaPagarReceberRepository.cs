/*
 * Repository for ContaPagarReceber entities, exposed through IContasPagarReceberRepository, with
 * every operation inherited from RepositoryBase.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="ContaPagarReceber"/>
    /// </summary>
    public class ContaPagarReceberRepository : RepositoryBase<ContaPagarReceber>, IContasPagarReceberRepository
    {
        /// <summary>
        /// Passes the injected context straight to the base class.
        /// </summary>
        public ContaPagarReceberRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
