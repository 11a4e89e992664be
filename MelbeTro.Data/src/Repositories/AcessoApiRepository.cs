/*
 * Repository for AcessoApi; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class AcessoApiRepository : RepositoryBase<AcessoApi>
    {
        public AcessoApiRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
