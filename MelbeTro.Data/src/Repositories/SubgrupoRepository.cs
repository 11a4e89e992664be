/*
 * Fulfils ISubgrupoRepository by inheriting RepositoryBase's lookups, queries and saves for
 * Subgrupo entities unchanged.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class SubgrupoRepository : RepositoryBase<Subgrupo>, ISubgrupoRepository
    {
        public SubgrupoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
