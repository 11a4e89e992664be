/*
 * Repository for OrdemCompra entities, relying only on RepositoryBase over the MelbeTroContext.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class OrdemCompraRepository : RepositoryBase<OrdemCompra>
    {
        public OrdemCompraRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
