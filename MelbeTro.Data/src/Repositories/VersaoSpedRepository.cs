/*
 * Serves IVersaoSpedRepository by inheriting RepositoryBase's operations for VersaoSped, with no
 * added members.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
	public class VersaoSpedRepository : RepositoryBase<VersaoSped>, IVersaoSpedRepository
	{
		public VersaoSpedRepository(MelbeTroContext bancoDados) : base(bancoDados)
		{

		}
	}
}
