/*
 * Repository for NfItemIssqn entities; all behaviour is inherited from RepositoryBase with no
 * additions.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class NfItemIssqnRepository : RepositoryBase<NfItemIssqn>
    {
        public NfItemIssqnRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
