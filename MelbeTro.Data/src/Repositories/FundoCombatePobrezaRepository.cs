/*
 * Repository for FundoCombatePobreza; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class FundoCombatePobrezaRepository : RepositoryBase<FundoCombatePobreza>
    {
        public FundoCombatePobrezaRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
