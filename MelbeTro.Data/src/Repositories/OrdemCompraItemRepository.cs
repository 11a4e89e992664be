/*
 * Repository for OrdemCompraItem entities that only hands the MelbeTroContext on to
 * RepositoryBase.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;

namespace MelbeTro.Data.Repositories
{
    public class OrdemCompraItemRepository : RepositoryBase<OrdemCompraItem>
    {
        public OrdemCompraItemRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
