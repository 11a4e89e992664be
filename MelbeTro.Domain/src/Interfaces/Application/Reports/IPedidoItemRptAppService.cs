/*
 * Declares an order-item report source that lists rows for a local, optionally for one order;
 * RetornarSquema returns the same row type.
 */
using MelbeTro.Domain.DTO.Reports;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application.Reports
{
    public interface IPedidoItemRptAppService
    {
        IQueryable<RetornoPedidoItemRptDTO> Listar(long codigoLocal, long? codigoPedido = null);
        IQueryable<RetornoPedidoItemRptDTO> RetornarSquema();
    }
}
