/*
 * Declares adding an order-history entry from a dynamic payload.
 */
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IPedidoHistoricoAppService
    {
        PedidoHistorico Incluir(dynamic pedidoHistorico);

    }
}
