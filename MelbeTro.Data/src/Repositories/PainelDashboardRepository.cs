/*
 * Repository for PainelDashboard entities that adds no members of its own to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class PainelDashboardRepository : RepositoryBase<PainelDashboard>
    {
        public PainelDashboardRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
