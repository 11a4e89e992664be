/*
 * Repository for PedidoFormaPgto entities; all behaviour comes from RepositoryBase over the
 * MelbeTroContext.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class PedidoFormaPgtoRepository : RepositoryBase<PedidoFormaPgto>
    {
        public PedidoFormaPgtoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
