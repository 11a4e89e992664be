using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="ContasEmailLocal"/>
    /// </summary>
    public class ContasEmailLocalRepository : RepositoryBase<ContasEmailLocal>, IContasEmailLocalRepository
    {
        /// <summary>
        /// Inherits storage from RepositoryBase using the caller's context.
        /// </summary>
        public ContasEmailLocalRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
