/*
 * Repository for CstIpiNcm; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class CstIpiNcmRepository : RepositoryBase<CstIpiNcm>
    {
        public CstIpiNcmRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
