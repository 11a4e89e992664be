/*
 * Repository for Cest; it only passes its MelbeTroContext to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class CestRepository : RepositoryBase<Cest>
    {
        public CestRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
