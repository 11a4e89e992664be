/*
 * Repository for PessoaTelefone entities that passes the MelbeTroContext straight to
 * RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class PessoaTelefoneRepository : RepositoryBase<PessoaTelefone>
    {
        public PessoaTelefoneRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
