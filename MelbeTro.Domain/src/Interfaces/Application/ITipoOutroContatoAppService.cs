/*
 * Lists other-contact types as an IQueryable, with an optional filter.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ITipoOutroContatoAppService
    {
        IQueryable<TipoOutroContato> ListarTodos(string filtro = null);
    }
}
