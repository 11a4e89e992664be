/*
 * Repository for PessoaOrgaoPublico entities; all behaviour is inherited from RepositoryBase over
 * the MelbeTroContext.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class PessoaOrgaoPublicoRepository : RepositoryBase<PessoaOrgaoPublico>
    {
        public PessoaOrgaoPublicoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
