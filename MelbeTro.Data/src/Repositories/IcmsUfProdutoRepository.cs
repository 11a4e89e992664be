/*
 * Repository for IcmsUfProduto; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class IcmsUfProdutoRepository : RepositoryBase<IcmsUfProduto>
    {
        public IcmsUfProdutoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
