/*
 * Lists SPED product types as an IQueryable, with an optional filter.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ITipoProdutoSpedAppService
    {
        IQueryable<TipoProdutoSped> ListarTodos(string filtro = null);
    }
}
