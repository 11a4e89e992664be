/*
 * Repository for ProdutoEstoque entities, with all behaviour inherited from RepositoryBase and
 * none added.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class ProdutoEstoqueRepository : RepositoryBase<ProdutoEstoque>
    {
        public ProdutoEstoqueRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
