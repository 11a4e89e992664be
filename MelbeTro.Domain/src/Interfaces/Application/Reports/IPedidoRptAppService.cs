/*
 * Declares an order report source that lists rows for a local from dynamic filters; RetornarSquema
 * returns the same row type.
 */
using System.Linq;
using MelbeTro.Domain.DTO.Reports;

namespace MelbeTro.Domain.Interfaces.Application.Reports
{
    public interface IPedidoRptAppService
    {
        IQueryable<RetornoPedidoRptDTO> Listar(long codigoLocal, dynamic filtros);
        IQueryable<RetornoPedidoRptDTO> RetornarSquema();
    }
}
