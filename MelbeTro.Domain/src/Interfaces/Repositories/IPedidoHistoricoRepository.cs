/*
 * Repository for PedidoHistorico that adds nothing beyond the IRepositoryBase members.
 */
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Repositories
{
    public interface IPedidoHistoricoRepository : IRepositoryBase<PedidoHistorico>
    {
    }
}
