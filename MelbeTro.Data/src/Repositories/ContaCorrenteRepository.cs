/*
 * Repository for ContaCorrente; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class ContaCorrenteRepository : RepositoryBase<ContaCorrente>
    {
        public ContaCorrenteRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
