/*
 * Repository for CestNcm; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class CestNcmRepository : RepositoryBase<CestNcm>
    {
        public CestNcmRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
