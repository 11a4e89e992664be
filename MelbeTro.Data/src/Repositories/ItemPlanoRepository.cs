/*
 * Repository for ItemPlano; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class ItemPlanoRepository : RepositoryBase<ItemPlano>
    {
        public ItemPlanoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
