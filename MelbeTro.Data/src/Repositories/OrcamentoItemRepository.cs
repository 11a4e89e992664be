/*
 * Repository for OrcamentoItem entities that passes the MelbeTroContext straight to
 * RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class OrcamentoItemRepository : RepositoryBase<OrcamentoItem>
    {
        public OrcamentoItemRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
