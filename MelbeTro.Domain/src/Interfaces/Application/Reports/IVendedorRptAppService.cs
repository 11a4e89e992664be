/*
 * Declares a seller report source that lists rows for a local from dynamic filters; RetornarSquema
 * returns the same row type.
 */
using MelbeTro.Domain.DTO.Reports;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application.Reports
{
    public interface IVendedorRptAppService
    {
        IQueryable<RetornoVendedorDTO> Listar(long codigoLocal, dynamic filtros);
        IQueryable<RetornoVendedorDTO> RetornarSquema();
    }
}
