/*
 * Repository for OrcamentoFormaPagamento entities; the constructor forwards the MelbeTroContext to
 * RepositoryBase without adding any behaviour.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class OrcamentoFormaPagamentoRepository : RepositoryBase<OrcamentoFormaPagamento>
    {
        public OrcamentoFormaPagamentoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
