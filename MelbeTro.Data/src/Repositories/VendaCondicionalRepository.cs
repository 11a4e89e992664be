/*
 * Serves IVendaCondicionalRepository with the inherited RepositoryBase operations for
 * VendaCondicional, forwarding the context to the base.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class VendaCondicionalRepository : RepositoryBase<VendaCondicional>, IVendaCondicionalRepository
    {
        public VendaCondicionalRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
