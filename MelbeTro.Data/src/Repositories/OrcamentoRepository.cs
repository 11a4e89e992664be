/*
 * Repository for Orcamento entities, with all behaviour inherited from RepositoryBase and none
 * added.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class OrcamentoRepository : RepositoryBase<Orcamento>
    {
        public OrcamentoRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
