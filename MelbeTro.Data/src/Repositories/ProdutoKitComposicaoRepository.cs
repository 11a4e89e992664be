/*
 * Repository for ProdutoKitComposicao entities; the constructor forwards the MelbeTroContext to
 * RepositoryBase unchanged.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class ProdutoKitComposicaoRepository : RepositoryBase<ProdutoKitComposicao>
    {
        public ProdutoKitComposicaoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
