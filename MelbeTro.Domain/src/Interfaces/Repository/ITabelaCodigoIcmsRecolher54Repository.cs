/*
 * Repository contract for the SpedFiscal entity TabelaCodigoIcmsRecolher54, adding no members
 * beyond IRepositoryBase.
 */
using MelbeTro.Domain.Entities.SPED.SpedFiscal;
using MelbeTro.Domain.Interfaces.Repositories;

namespace MelbeTro.Domain.Interfaces.Repository
{
    public interface ITabelaCodigoIcmsRecolher54Repository : IRepositoryBase<TabelaCodigoIcmsRecolher54>
    {
    }
}
