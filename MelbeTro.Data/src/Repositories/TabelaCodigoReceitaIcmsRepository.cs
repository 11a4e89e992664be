/*
 * Inherits RepositoryBase's generic operations for the SpedFiscal entity TabelaCodigoReceitaIcms
 * to fulfil ITabelaCodigoReceitaIcmsRepository, adding nothing.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities.SPED.SpedFiscal;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class TabelaCodigoReceitaIcmsRepository : RepositoryBase<TabelaCodigoReceitaIcms>, ITabelaCodigoReceitaIcmsRepository
    {
        public TabelaCodigoReceitaIcmsRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
