/*
 * Repository for PessoaEndereco entities, adding nothing of its own to RepositoryBase's behaviour.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class PessoaEnderecoRepository : RepositoryBase<PessoaEndereco>
    {
        public PessoaEnderecoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
