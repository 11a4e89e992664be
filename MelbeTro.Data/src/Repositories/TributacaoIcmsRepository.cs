/*
 * Exposes RepositoryBase's lookups, queries and saves for TributacaoIcms under
 * ITributacaoIcmsRepository, adding nothing of its own.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class TributacaoIcmsRepository : RepositoryBase<TributacaoIcms>, ITributacaoIcmsRepository
    {
        public TributacaoIcmsRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
