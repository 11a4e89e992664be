/*
 * Repository for MovimentoContaCorrente entities; the constructor only passes the MelbeTroContext
 * to RepositoryBase for all data access.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class MovimentoContaCorrenteRepository : RepositoryBase<MovimentoContaCorrente>
    {
        public MovimentoContaCorrenteRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
