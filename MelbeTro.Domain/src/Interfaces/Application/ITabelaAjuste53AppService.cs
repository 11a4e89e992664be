/*
 * Lists TabelaAjuste53 SPED entries by local code, with an optional filter.
 */
using MelbeTro.Domain.Entities.SPED.SpedFiscal;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ITabelaAjuste53AppService
    {
        IQueryable<TabelaAjuste53> ListarPorUf(long codigoLocal, string filtro = null);
    }
}
