/*
 * Repository for PessoaCnh entities that relies entirely on RepositoryBase over the
 * MelbeTroContext.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class PessoaCnhRepository : RepositoryBase<PessoaCnh>
    {
        public PessoaCnhRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
