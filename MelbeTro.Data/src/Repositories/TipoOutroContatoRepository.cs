/*
 * Gives TipoOutroContato entities RepositoryBase's lookups, queries and saves through
 * ITipoOutroContatoRepository, adding no members.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class TipoOutroContatoRepository : RepositoryBase<TipoOutroContato>, ITipoOutroContatoRepository
    {
        public TipoOutroContatoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
