/*
 * Gives TransportadorCampoPersonalizado entities RepositoryBase's lookups, queries and saves
 * through ITransportadorCampoPersonalizadoRepository, with no members of its own.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
	public class TransportadorCampoPersonalizadoRepository : RepositoryBase<TransportadorCampoPersonalizado>, ITransportadorCampoPersonalizadoRepository
	{
		public TransportadorCampoPersonalizadoRepository(MelbeTroContext bancoDados) : base(bancoDados)
		{

		}
	}
}
