/*
 * Repository for CampoAdicionalProduto; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class CampoAdicionalProdutoRepository : RepositoryBase<CampoAdicionalProduto>
    {
        public CampoAdicionalProdutoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
