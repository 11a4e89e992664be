/*
 * Repository for OrdemCompraItemProdutoEstoque entities; it adds nothing beyond RepositoryBase and
 * the MelbeTroContext it forwards.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class OrdemCompraItemProdutoEstoqueRepository : RepositoryBase<OrdemCompraItemProdutoEstoque>
    {
        public OrdemCompraItemProdutoEstoqueRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
