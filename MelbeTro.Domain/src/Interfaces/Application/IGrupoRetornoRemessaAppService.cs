/*
 * Returns GrupoRetornoRemessa records as an IQueryable and takes no parameters.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IGrupoRetornoRemessaAppService
    {
        IQueryable<GrupoRetornoRemessa> ListarTodos();
    }
}
