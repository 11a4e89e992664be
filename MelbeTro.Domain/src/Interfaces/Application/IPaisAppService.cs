/*
 * Declares one country listing with an optional text filter.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IPaisAppService
    {
        IQueryable<Pais> ListarPais(string filtro = null);
    }
}
