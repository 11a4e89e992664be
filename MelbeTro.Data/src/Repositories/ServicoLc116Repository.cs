/*
 * Serves IServicoLc116Repository with the inherited RepositoryBase operations for ServicoLc116 and
 * forwards the context.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
	public class ServicoLc116Repository : RepositoryBase<ServicoLc116>, IServicoLc116Repository
	{
		public ServicoLc116Repository(MelbeTroContext bancoDados) : base(bancoDados)
		{

		}
	}
}
