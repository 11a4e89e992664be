using MelbeTro.Domain.Entities;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Interfaces.Repository;


namespace MelbeTro.Data.Repositories
{
    /// <summary>
    /// Implementação do repositório de entidade <see cref="HelpDesk"/>
    /// </summary>
    public class HelpDeskRepository : RepositoryBase<HelpDesk>, IHelpDeskRepository
    {
        /// <summary>
        /// Passes the caller's context to RepositoryBase. Saving depends on that shared context.
        /// </summary>
        public HelpDeskRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {
        }
    }
}
