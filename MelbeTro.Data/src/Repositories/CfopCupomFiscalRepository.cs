/*
 * Repository for CfopCupomFiscal; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class CfopCupomFiscalRepository : RepositoryBase<CfopCupomFiscal>
    {
        public CfopCupomFiscalRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
