/*
 * Repository for ProdutoLote entities, adding no members beyond those of RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class ProdutoLoteRepository : RepositoryBase<ProdutoLote>
    {
        public ProdutoLoteRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
