/*
 * Gives TefConfig entities RepositoryBase's generic data access through ITefConfigRepository, with
 * no members of its own.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class TefConfigRepository : RepositoryBase<TefConfig>, ITefConfigRepository
    {
        public TefConfigRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
