/*
 * Declares a per-location dashboard panel listing, filtered by an optional category and text, and
 * retrieval of a panel's image as raw bytes.
 */
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IPainelDashboardAppService
    {
        IQueryable<PainelDashboard> Listar(long codigoLocal, int? categoria, string filtro = null);
        byte[] RetornaImagem(long paindelId);
    }
}
