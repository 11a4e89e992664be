/*
 * Declares a Distrito lookup by city code and a description string.
 */
using System.Linq;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IDistritoAppService
    {
        IQueryable<Distrito> ListarDistrito(int codigoCidade, string descricaoDistrito);
    }
}
