/*
 * Implements IVeiculoTransportadorRepository, whose name differs from the class's, with
 * RepositoryBase's generic operations for TransportadorVeiculo.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
	public class TransportadorVeiculoRepository : RepositoryBase<TransportadorVeiculo>, IVeiculoTransportadorRepository
	{
		public TransportadorVeiculoRepository(MelbeTroContext bancoDados) : base(bancoDados)
		{

		}
	}
}
