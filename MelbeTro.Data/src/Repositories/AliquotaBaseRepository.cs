/*
 * Repository for AliquotaBase; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class AliquotaBaseRepository : RepositoryBase<AliquotaBase>
    {
        public AliquotaBaseRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
