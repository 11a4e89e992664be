/*
 * Declares a client report source that lists rows for a company from dynamic filters;
 * RetornarSquema returns the same row type without arguments.
 */
using MelbeTro.Domain.DTO.Reports;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application.Reports
{
    public interface IClienteRptAppService
    {
        IQueryable<RetornoClienteDTO> Listar(int codigoEmpresa, dynamic filtros);
        IQueryable<RetornoClienteDTO> RetornarSquema();
    }
}
