/*
 * Declares an optionally filtered listing of units of measure, returned as IQueryable.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IUnidadeMedidaAppService
    {
        IQueryable<UnidadeMedida> Listar(string filtro = null);
    }
}
