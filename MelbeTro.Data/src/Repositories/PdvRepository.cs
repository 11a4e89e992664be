/*
 * Repository for Pdv entities, relying only on RepositoryBase and the given MelbeTroContext.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class PdvRepository : RepositoryBase<Pdv>
    {
        public PdvRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
