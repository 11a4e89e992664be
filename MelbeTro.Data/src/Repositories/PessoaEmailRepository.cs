/*
 * Repository for PessoaEmail entities; it only hands the MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class PessoaEmailRepository : RepositoryBase<PessoaEmail>
    {
        public PessoaEmailRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
