/*
 * Repository for HistoricoConciliacaoCartao entities; it only passes its MelbeTroContext on to
 * RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class HistoricoConciliacaoCartaoRepository : RepositoryBase<HistoricoConciliacaoCartao>
    {
        public HistoricoConciliacaoCartaoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
