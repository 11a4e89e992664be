/*
 * Repository for ItemMenu; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class ItemMenuRepository : RepositoryBase<ItemMenu>
    {
        public ItemMenuRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
