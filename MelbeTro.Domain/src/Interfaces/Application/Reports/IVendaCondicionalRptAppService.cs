/*
 * Declares a conditional-sale report source that lists rows for a local from dynamic filters;
 * RetornarSquema returns the same row type.
 */
using MelbeTro.Domain.DTO.Reports;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application.Reports
{
    public interface IVendaCondicionalRptAppService
    {
        IQueryable<RetornoVendaCondicionalRptDTO> Listar(long codigoLocal, dynamic filtros);
        IQueryable<RetornoVendaCondicionalRptDTO> RetornarSquema();
    }
}
