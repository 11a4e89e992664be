/*
 * Lists Cbo entries, optionally filtered by text.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ICboAppService
    {
        IQueryable<Cbo> ListarTodos(string filtro = null);
    }
}
