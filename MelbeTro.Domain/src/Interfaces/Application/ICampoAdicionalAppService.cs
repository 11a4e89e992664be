/*
 * Lists additional fields per company, optionally by screen, and saves one from dynamic data.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ICampoAdicionalAppService
    {
        IQueryable<CampoAdicional> Listar(int codigoEmpresa, string filtro = null, int? telaCampoAdicional = null );
        CampoAdicional Salvar(int codigoEmpresa, dynamic campoAdicional);

    }
}
