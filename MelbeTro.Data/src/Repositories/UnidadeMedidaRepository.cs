/*
 * Gives UnidadeMedida entities RepositoryBase's generic data access through
 * IUnidadeMedidaRepository, with no added members.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class UnidadeMedidaRepository : RepositoryBase<UnidadeMedida>, IUnidadeMedidaRepository
    {
        public UnidadeMedidaRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
