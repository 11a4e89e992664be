/*
 * Gives VendaCondicionalItem entities RepositoryBase's generic operations through
 * IVendaCondicionalItemRepository, adding no members of its own.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class VendaCondicionalItemRepository : RepositoryBase<VendaCondicionalItem>, IVendaCondicionalItemRepository
    {
        public VendaCondicionalItemRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
