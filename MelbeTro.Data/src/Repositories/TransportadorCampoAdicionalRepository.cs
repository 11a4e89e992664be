/*
 * Fulfils ITransportadorCampoAdicionalRepository by inheriting every RepositoryBase operation for
 * TransportadorCampoAdicional, forwarding only the context.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
    public class TransportadorCampoAdicionalRepository : RepositoryBase<TransportadorCampoAdicional>, ITransportadorCampoAdicionalRepository
    {
        public TransportadorCampoAdicionalRepository(MelbeTroContext bancoDados) : base(bancoDados)
		{

		}
	}
}
