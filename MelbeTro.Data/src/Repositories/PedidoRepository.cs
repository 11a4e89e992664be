/*
 * Repository for Pedido entities that only forwards the MelbeTroContext to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class PedidoRepository : RepositoryBase<Pedido>
    {
        public PedidoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
