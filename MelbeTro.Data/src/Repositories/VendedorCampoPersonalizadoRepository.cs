/*
 * Fulfils IVendedorCampoPersonalizadoRepository with RepositoryBase's unchanged operations for
 * VendedorCampoPersonalizado, passing the context to the base.
 */
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repository;

namespace MelbeTro.Data.Repositories
{
	public class VendedorCampoPersonalizadoRepository : RepositoryBase<VendedorCampoPersonalizado>, IVendedorCampoPersonalizadoRepository
	{
		public VendedorCampoPersonalizadoRepository(MelbeTroContext bancoDados) : base(bancoDados)
		{

		}
	}
}
