/*
 * Repository for PessoaAutorizada entities, built wholly on RepositoryBase with no members of its
 * own.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class PessoaAutorizadaRepository : RepositoryBase<PessoaAutorizada>
    {
        public PessoaAutorizadaRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
