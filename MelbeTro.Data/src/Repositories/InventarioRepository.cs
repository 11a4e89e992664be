/*
 * Repository for Inventario; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class InventarioRepository : RepositoryBase<Inventario>
    {
        public InventarioRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
