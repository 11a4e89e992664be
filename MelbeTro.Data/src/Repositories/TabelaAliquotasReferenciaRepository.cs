/*
 * Repository for TabelaAliquotasReferencia entities that only passes the MelbeTroContext on to
 * RepositoryBase unchanged.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class TabelaAliquotasReferenciaRepository : RepositoryBase<TabelaAliquotasReferencia>
    {
        public TabelaAliquotasReferenciaRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
