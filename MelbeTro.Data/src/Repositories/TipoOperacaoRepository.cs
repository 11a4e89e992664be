/*
 * Inherits RepositoryBase's generic operations for TipoOperacao to serve ITipoOperacaoRepository,
 * adding nothing.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
	public class TipoOperacaoRepository : RepositoryBase<TipoOperacao>, ITipoOperacaoRepository
	{
		public TipoOperacaoRepository(MelbeTroContext bancoDados) : base(bancoDados)
		{

		}
	}
}
