/*
 * Gives the partial service its data access: three entity repositories and two other application
 * services, all created by field initializers whenever a service is constructed.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using System.Dynamic;
using System.Web;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class ParcelaAppService
    {
        /// <summary>
        /// Each repository is built over its own new BancoDados instance rather than one shared
        /// instance.
        /// </summary>
        private RepositorioBase<Data.Local.Entidades.Parcela> _repositorioParcela = new RepositorioBase<Data.Local.Entidades.Parcela>(new BancoDados());
        private RepositorioBase<Pdv> _repositorioPdv = new RepositorioBase<Pdv>(new BancoDados());
        private RepositorioBase<ContaPagarReceber> _repositorioContaPagarReceber = new RepositorioBase<ContaPagarReceber>(new BancoDados());
        private PdvAppService _pdvAppService = new PdvAppService();
        private ControleDocumentoEletronicoAppService _ctrlDocFiscalAppService = new ControleDocumentoEletronicoAppService();

        /// <summary>
        /// The body is empty because the field initializers run before it, so every dependency
        /// already exists when construction returns.
        /// </summary>
        public ParcelaAppService()
        {
        }
    }
}
