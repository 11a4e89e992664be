/*
 * Exposes RepositoryBase's operations for StatusPedido under IStatusPedidoRepository; the
 * constructor only forwards the context.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
	public class StatusPedidoRepository : RepositoryBase<StatusPedido>, IStatusPedidoRepository
	{
		public StatusPedidoRepository(MelbeTroContext bancoDados) : base(bancoDados)
		{

		}
	}
}
