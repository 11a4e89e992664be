/*
 * Repository for InventarioItem; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class InventarioItemRepository : RepositoryBase<InventarioItem>
    {
        public InventarioItemRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
