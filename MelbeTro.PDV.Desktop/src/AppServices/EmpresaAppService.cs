/*
 * Finds the company record for this point of sale. The Pdv record's emp_id is looked up in the
 * local Empresa table. When no matching company exists locally, a synchronization of "Empresa" is
 * started.
 */
using MelbeTro.Data.Local.Repositorios;
using System.Linq;
using MelbeTro.Data.Local.Entidades;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class EmpresaAppService
    {
        private RepositorioBase<Empresa> _repositorioEmpresa = new RepositorioBase<Empresa>(new Data.Local.BancoDados());
        public Empresa RetornaDadosEmpresa()
        {
            PdvAppService pdvAppService = new PdvAppService();
            return _repositorioEmpresa.BuscarPorId(pdvAppService.RetornaDadosPdv().emp_id);
        }

        /// <summary>
        /// Verifica se o Pdv está com os dados da empresa
        /// </summary>
        public void VerificarDadosEmpresa()
        {
            RepositorioBase<Pdv> repPdv = new RepositorioBase<Pdv>(new Data.Local.BancoDados());
            // First() throws InvalidOperationException when the Pdv table is empty, and only the
            // first Pdv row is considered.
            var pdv = repPdv.ListarTodos().First();
            if (_repositorioEmpresa.BuscarPorId(pdv.emp_id) == null)
            {
                SincronizaDadosAppService sincronizaDadosAppService = new SincronizaDadosAppService();
                // This runs only when the lookup returned null, so a company that already exists
                // locally is not refreshed here.
                sincronizaDadosAppService.Sincronizar("Empresa");
            }
        }
    }
}
