/*
 * Repository for PedidoItem entities, adding no members beyond those of RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class PedidoItemRepository : RepositoryBase<PedidoItem>
    {
        public PedidoItemRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
