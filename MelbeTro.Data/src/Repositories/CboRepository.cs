/*
 * Repository for Cbo; it only passes its MelbeTroContext to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class CboRepository : RepositoryBase<Cbo>
    {
        public CboRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
