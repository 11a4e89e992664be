/*
 * Repository for FundoCombatePobrezaNcm entities; it only passes its MelbeTroContext on to
 * RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class FundoCombatePobrezaNcmRepository : RepositoryBase<FundoCombatePobrezaNcm>
    {
        public FundoCombatePobrezaNcmRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
