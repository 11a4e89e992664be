/*
 * Lists TabelaCodigoIcmsRecolher54 SPED entries with an optional filter. It takes no company or
 * local.
 */
using MelbeTro.Domain.Entities.SPED.SpedFiscal;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ITabelaCodigoIcmsRecolher54AppService
    {
        IQueryable<TabelaCodigoIcmsRecolher54> Listar(string filtro = null);
    }
}
