/*
 * Repository for PedidoHistorico entities that also implements IPedidoHistoricoRepository, so it
 * can be supplied wherever that interface is expected.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repositories;

namespace MelbeTro.Data.Repositories
{
    public class PedidoHistoricoRepository : RepositoryBase<PedidoHistorico>, IPedidoHistoricoRepository
    {
        public PedidoHistoricoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
