/*
 * Exposes RepositoryBase's lookups, queries and saves for VendedorCampoAdicional through
 * IVendedorCampoAdicionalRepository, adding nothing.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class VendedorCampoAdicionalRepository : RepositoryBase<VendedorCampoAdicional>, IVendedorCampoAdicionalRepository
    {
        public VendedorCampoAdicionalRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
