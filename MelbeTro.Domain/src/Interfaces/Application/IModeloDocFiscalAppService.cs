/*
 * Declares one query listing ModeloDocFiscal entities, optionally filtered by text.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IModeloDocFiscalAppService
    {
        IQueryable<ModeloDocFiscal> ListarTodos(string filtro = null);
    }
}
