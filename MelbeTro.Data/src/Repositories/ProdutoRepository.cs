/*
 * Repository for Produto entities that relies entirely on RepositoryBase over the MelbeTroContext.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class ProdutoRepository : RepositoryBase<Produto>
    {
        public ProdutoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
