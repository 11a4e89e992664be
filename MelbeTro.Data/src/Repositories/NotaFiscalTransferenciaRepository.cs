/*
 * Repository for NotaFiscalTransferencia entities; the constructor passes the MelbeTroContext to
 * RepositoryBase and nothing else is added.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class NotaFiscalTransferenciaRepository : RepositoryBase<NotaFiscalTransferencia>
    {
        public NotaFiscalTransferenciaRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
