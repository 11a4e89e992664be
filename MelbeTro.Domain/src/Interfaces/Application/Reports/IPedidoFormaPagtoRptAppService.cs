/*
 * Declares an order payment-method report source that lists rows for a local from dynamic filters;
 * RetornarSquema returns the same row type.
 */
using MelbeTro.Domain.DTO.Reports;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application.Reports
{
    public interface IPedidoFormaPagtoRptAppService
    {
        IQueryable<RetornoPedidoFormaPagtoRptDTO> Listar(long codigoLocal, dynamic filtros);
        IQueryable<RetornoPedidoFormaPagtoRptDTO> RetornarSquema();
    }
}
