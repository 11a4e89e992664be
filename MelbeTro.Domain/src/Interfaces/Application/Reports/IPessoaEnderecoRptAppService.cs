/*
 * Declares a person-address report source that lists rows for a company from dynamic filters;
 * RetornarSquema returns the same row type.
 */
using MelbeTro.Domain.DTO.Reports;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application.Reports
{
    public interface IPessoaEnderecoRptAppService
    {
        IQueryable<RetornoPessoaEnderecoRptDTO> Listar(int codigoEmpresa, dynamic filtros);
        IQueryable<RetornoPessoaEnderecoRptDTO> RetornarSquema();
    }
}
