using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="Contador"/>
    /// </summary>
    public class ContadorRepository : RepositoryBase<Contador>, IContadorRepository
    {
        /// <summary>
        /// Has no own queries. Lookups go through the generic members inherited from
        /// RepositoryBase.
        /// </summary>
        public ContadorRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
