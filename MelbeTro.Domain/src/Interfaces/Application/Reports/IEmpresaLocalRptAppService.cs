/*
 * Declares a company-local report source that lists rows by company and local; RetornarSquema
 * returns the same row type without arguments.
 */
using MelbeTro.Domain.DTO.Reports;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application.Reports
{
    public interface IEmpresaLocalRptAppService
    {
        IQueryable<RetornoEmpresaLocalRptDTO> Listar(int codigoEmpresa, long codigoLocal);
        IQueryable<RetornoEmpresaLocalRptDTO> RetornarSquema();
    }
}
