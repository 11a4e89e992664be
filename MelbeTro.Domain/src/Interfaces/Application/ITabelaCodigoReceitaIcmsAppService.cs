/*
 * Lists SPED ICMS revenue codes for a local code, with an optional text filter.
 */
using MelbeTro.Domain.Entities.SPED.SpedFiscal;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ITabelaCodigoReceitaIcmsAppService
    {
        IQueryable<TabelaCodigoReceitaIcms> Listar(long codigoLocal, string filtro = null);
    }
}
