/*
 * Gives PessoaNacionalidade entities all of RepositoryBase's lookups, queries, raw SQL and save
 * operations through IPessoaNacionalidadeRepository, with no members of its own.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class PessoaNacionalidadeRepository : RepositoryBase<PessoaNacionalidade>, IPessoaNacionalidadeRepository
    {
        public PessoaNacionalidadeRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
