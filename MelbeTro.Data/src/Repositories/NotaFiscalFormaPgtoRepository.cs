/*
 * Repository for NotaFiscalFormaPgto entities; all data access comes from RepositoryBase over the
 * MelbeTroContext.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class NotaFiscalFormaPgtoRepository : RepositoryBase<NotaFiscalFormaPgto>
    {
        public NotaFiscalFormaPgtoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
