/*
 * Repository for ProvedorEmail entities; all behaviour comes from RepositoryBase with nothing
 * added.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class ProvedorEmailRepository : RepositoryBase<ProvedorEmail>
    {
        public ProvedorEmailRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
