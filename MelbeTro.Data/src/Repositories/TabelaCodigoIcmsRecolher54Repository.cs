/*
 * Serves ITabelaCodigoIcmsRecolher54Repository with the inherited RepositoryBase operations for
 * the SpedFiscal entity TabelaCodigoIcmsRecolher54, adding no members of its own.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities.SPED.SpedFiscal;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class TabelaCodigoIcmsRecolher54Repository : RepositoryBase<TabelaCodigoIcmsRecolher54>, ITabelaCodigoIcmsRecolher54Repository
    {
        public TabelaCodigoIcmsRecolher54Repository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
