/*
 * Repository for PessoaFisica entities, relying only on RepositoryBase and the given
 * MelbeTroContext.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class PessoaFisicaRepository : RepositoryBase<PessoaFisica>
    {
        public PessoaFisicaRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
