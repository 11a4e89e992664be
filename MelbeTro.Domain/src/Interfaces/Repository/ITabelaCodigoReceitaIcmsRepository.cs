/*
 * Repository contract for the SpedFiscal entity TabelaCodigoReceitaIcms, adding no members beyond
 * IRepositoryBase.
 */
using MelbeTro.Domain.Entities.SPED.SpedFiscal;
using MelbeTro.Domain.Interfaces.Repositories;

namespace MelbeTro.Domain.Interfaces.Repository
{
    public interface ITabelaCodigoReceitaIcmsRepository : IRepositoryBase<TabelaCodigoReceitaIcms>
    {
    }
}
