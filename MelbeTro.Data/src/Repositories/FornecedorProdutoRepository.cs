/*
 * Repository for FornecedorProduto; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class FornecedorProdutoRepository : RepositoryBase<FornecedorProduto>
    {
        public FornecedorProdutoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
