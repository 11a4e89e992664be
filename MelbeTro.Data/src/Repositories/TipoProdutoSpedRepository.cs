/*
 * Serves ITipoProdutoSpedRepository with RepositoryBase's unchanged operations for
 * TipoProdutoSped, forwarding the context to the base.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class TipoProdutoSpedRepository : RepositoryBase<TipoProdutoSped>, ITipoProdutoSpedRepository
    {
        public TipoProdutoSpedRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
