/*
 * Declares an EstadoCivil listing with an optional filter that defaults to null.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IEstadoCivilAppService
    {
        IQueryable<EstadoCivil> ListarEstadoCivil(string filtro = null);
    }
}
