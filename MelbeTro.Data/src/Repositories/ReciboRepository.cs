/*
 * Repository for Recibo entities, relying only on RepositoryBase and its MelbeTroContext.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class ReciboRepository : RepositoryBase<Recibo>
    {
        public ReciboRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
