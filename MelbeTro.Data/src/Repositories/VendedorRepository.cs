/*
 * Gives Vendedor entities RepositoryBase's generic data access through IVendedorRepository,
 * forwarding only the context.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class VendedorRepository : RepositoryBase<Vendedor>, IVendedorRepository
    {
        public VendedorRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
