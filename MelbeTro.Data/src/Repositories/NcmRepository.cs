/*
 * Repository for Ncm entities, relying wholly on RepositoryBase and its MelbeTroContext.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class NcmRepository : RepositoryBase<Ncm>
    {
        public NcmRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
