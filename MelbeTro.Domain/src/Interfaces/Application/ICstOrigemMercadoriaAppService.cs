/*
 * Declares a CstOrigemMercadoria listing with an optional text filter that defaults to null.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ICstOrigemMercadoriaAppService
    {
        IQueryable<CstOrigemMercadoria> ListarTodos(string filtro = null);
    }
}
