/*
 * Repository for CondicaoPagamento; it only passes its MelbeTroContext on to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class CondicaoPagamentoRepository : RepositoryBase<CondicaoPagamento>
    {
        public CondicaoPagamentoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
