/*
 * Contract listing sales regions for a given local as an IQueryable.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IRegiaoVendaAppService
    {
        IQueryable<RegiaoVenda> ListarRegiaoVenda(long codigoLocal);
    }
}
