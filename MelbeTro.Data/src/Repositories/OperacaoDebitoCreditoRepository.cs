/*
 * Repository for OperacaoDebitoCredito entities; it only hands its MelbeTroContext on to
 * RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class OperacaoDebitoCreditoRepository : RepositoryBase<OperacaoDebitoCredito>
    {
        public OperacaoDebitoCreditoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
