using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="Dre"/>
    /// </summary>
    public class DreRepository : RepositoryBase<Dre>, IDreRepository
    {
        /// <summary>
        /// Generic storage only, through the shared context.
        /// </summary>
        public DreRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
