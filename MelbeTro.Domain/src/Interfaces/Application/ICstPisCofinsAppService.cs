/*
 * Declares CstPisCofins listings, either by an optional text filter or by a tipo string.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ICstPisCofinsAppService
    {
        IQueryable<CstPisCofins> Listar(string filtro = null);
        IQueryable<CstPisCofins> ListarEntradaSaida(string tipo);
    }
}
