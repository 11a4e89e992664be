/*
 * Repository for NotaFiscal entities, adding nothing of its own to RepositoryBase's members.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class NotaFiscalRepository : RepositoryBase<NotaFiscal>
    {
        public NotaFiscalRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
