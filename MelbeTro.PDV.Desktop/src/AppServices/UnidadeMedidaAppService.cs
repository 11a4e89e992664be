/*
 * Looks up a measurement unit by its id through a repository and returns how many decimal places
 * it uses.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;

namespace MelbeTro.PDV.Desktop.AppServices
{
	public class UnidadeMedidaAppService
	{
		private RepositorioBase<UnidadeMedida> _repositorio = new RepositorioBase<UnidadeMedida>(new BancoDados());

		public int RetornaCasasDecimais(string idUnidadeMedida)
		{
			var umd = _repositorio.Buscar(u => u.ump_id == idUnidadeMedida);
			// An id that matches no unit yields 0 decimal places instead of an error.
			if (umd == null)
				return 0;
			return umd.ump_casasdecimais;
		}
	}
}
