using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="ContaGerencial"/>
    /// </summary>
    public class ContaGerencialRepository : RepositoryBase<ContaGerencial>, IContaGerencialRepository
    {
        /// <summary>
        /// Only fixes the entity type. Configuration rows go through
        /// ContaGerencialConfiguracaoRepository.
        /// </summary>
        public ContaGerencialRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
