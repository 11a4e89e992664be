/*
 * Serves ITransportadorRepository with the inherited RepositoryBase operations for Transportador
 * entities, passing the context to the base.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class TransportadorRepository : RepositoryBase<Transportador>, ITransportadorRepository
    {
        public TransportadorRepository(MelbeTroContext bancoDados) : base(bancoDados)
        {

        }
    }
}
