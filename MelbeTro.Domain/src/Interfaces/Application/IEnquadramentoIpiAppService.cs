/*
 * Declares EnquadramentoIpi listings, either by an optional text filter or by a cst string.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IEnquadramentoIpiAppService
    {
        IQueryable<EnquadramentoIpi> ListarTodos(string filtro = null);
        IQueryable<EnquadramentoIpi> ListarPorCst(string cst);
    }
}
