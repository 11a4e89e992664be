/*
 * Lists boleto agreements, optionally filtered by text.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IBoletoConvenioAppService
    {
        IQueryable<BoletoConvenio> Listar(string filtro = null);
    }
}
