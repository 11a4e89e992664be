/*
 * Declares a conditional-sale item report source that lists rows for a local; RetornarSquema
 * returns the same row type without arguments.
 */
using MelbeTro.Domain.DTO.Reports;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application.Reports
{
    public interface IVendaCondicionalItemRptAppService
    {
        IQueryable<RetornoVendaCondicionalItemRptDTO> Listar(long codigoLocal);
        IQueryable<RetornoVendaCondicionalItemRptDTO> RetornarSquema();
    }
}
