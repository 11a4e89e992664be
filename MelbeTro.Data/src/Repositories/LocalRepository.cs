/*
 * Repository for Local entities, adding nothing beyond RepositoryBase over the shared
 * MelbeTroContext.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class LocalRepository : RepositoryBase<Local>
    {
        public LocalRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
