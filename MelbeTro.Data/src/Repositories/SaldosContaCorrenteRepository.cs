/*
 * Fulfils ISaldosContaCorrenteRepository with the unchanged RepositoryBase operations for
 * SaldosContaCorrente, passing its context to the base.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class SaldosContaCorrenteRepository : RepositoryBase<SaldosContaCorrente>, ISaldosContaCorrenteRepository
    {
        public SaldosContaCorrenteRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
