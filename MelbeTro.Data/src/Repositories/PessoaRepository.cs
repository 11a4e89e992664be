/*
 * Fulfils IPessoaRepository with RepositoryBase's generic lookups, queries and saves for Pessoa,
 * passing the context to the base.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class PessoaRepository : RepositoryBase<Pessoa>, IPessoaRepository
    {
        public PessoaRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
