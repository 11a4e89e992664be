/*
 * Serves IRemessaBoletoRepository using RepositoryBase's generic operations for RemessaBoleto,
 * forwarding the context to the base.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
	public class RemessaBoletoRepository : RepositoryBase<RemessaBoleto>, IRemessaBoletoRepository
	{
		public RemessaBoletoRepository(MelbeTroContext bancoDados) : base(bancoDados)
		{

		}
	}
}
