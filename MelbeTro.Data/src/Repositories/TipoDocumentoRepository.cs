/*
 * Exposes RepositoryBase's operations for TipoDocumento under ITipoDocumentoRepository; the
 * constructor only forwards the context.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
	public class TipoDocumentoRepository : RepositoryBase<TipoDocumento>, ITipoDocumentoRepository
	{
		public TipoDocumentoRepository(MelbeTroContext bancoDados) : base(bancoDados)
		{

		}
	}
}
