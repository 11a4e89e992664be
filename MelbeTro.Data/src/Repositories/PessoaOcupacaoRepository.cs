/*
 * Serves IPessoaOcupacaoRepository by inheriting every RepositoryBase operation for PessoaOcupacao
 * unchanged, passing its context straight to the base.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class PessoaOcupacaoRepository : RepositoryBase<PessoaOcupacao>, IPessoaOcupacaoRepository
    {
        public PessoaOcupacaoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
