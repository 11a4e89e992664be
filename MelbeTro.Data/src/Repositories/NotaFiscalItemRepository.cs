/*
 * Repository for NotaFiscalItem entities that only forwards the MelbeTroContext to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class NotaFiscalItemRepository : RepositoryBase<NotaFiscalItem>
    {
        public NotaFiscalItemRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
