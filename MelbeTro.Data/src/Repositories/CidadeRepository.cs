/*
 * Repository for Cidade; it only passes its MelbeTroContext to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class CidadeRepository : RepositoryBase<Cidade>
    {
        public CidadeRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
