/*
 * Repository for RegiaoVenda entities that adds nothing of its own to RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class RegiaoVendaRepository : RepositoryBase<RegiaoVenda>
    {
        public RegiaoVendaRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
