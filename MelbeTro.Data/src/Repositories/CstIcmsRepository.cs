/*
 * Repository for CstIcms; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class CstIcmsRepository : RepositoryBase<CstIcms>
    {
        public CstIcmsRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
