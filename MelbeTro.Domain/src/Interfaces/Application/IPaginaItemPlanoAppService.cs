/*
 * Declares one query that returns the pages tied to a plan item code, composable as an IQueryable.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IPaginaItemPlanoAppService
    {
        IQueryable<PaginaItemPlano> listaPaginasItemPlano(int codigoItemPlano);
    }
}
