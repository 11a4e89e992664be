/*
 * Declares a CstIpiNcm listing with an optional text filter.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ICstIpiNcmAppService
    {
        IQueryable<CstIpiNcm> Listar(string filtro = null);

    }
}
