/*
 * Repository for CstIbsCbs; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class CstIbsCbsRepository : RepositoryBase<CstIbsCbs>
    {
        public CstIbsCbsRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
