/*
 * Repository for InventarioItemContagem entities; it only passes its MelbeTroContext on to
 * RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class InventarioItemContagemRepository : RepositoryBase<InventarioItemContagem>
    {
        public InventarioItemContagemRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
