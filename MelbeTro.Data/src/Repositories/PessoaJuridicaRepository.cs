/*
 * Repository for PessoaJuridica entities that adds no members beyond those of RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class PessoaJuridicaRepository : RepositoryBase<PessoaJuridica>
    {
        public PessoaJuridicaRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
