/*
 * Looks up a client's credit limit by either of two ids and returns it as text, with "0" when no
 * client or no limit is found. It also starts a background refresh of people data that the caller
 * does not wait for. Each repository field and the lookup open their own BancoDados instance.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Util;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web.Script.Serialization;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class ClienteAppService
    {
        private readonly RepositorioBase<Cliente> _repositorioCliente = new RepositorioBase<Cliente>(new BancoDados());
        private readonly RepositorioBase<ClienteEndereco> _repositorioClienteEndereco = new RepositorioBase<ClienteEndereco>(new BancoDados());
        private readonly RepositorioBase<ClienteTelefone> _repositorioClienteTelefone = new RepositorioBase<ClienteTelefone>(new BancoDados());
        private readonly RepositorioBase<Pdv> _repositorioPdv = new RepositorioBase<Pdv>(new BancoDados());

        public string BuscarLimiteCredito(long ClienteId, long Cli_id)
        {
            var repositorio = new RepositorioBase<Cliente>(new BancoDados());
            // A row matches if either id fits, so when two different rows match, the one
            // FirstOrDefault returns is the one used.
            var sqlCredito = string.Format("select * from Cliente where Id = {0} or cli_id = {1}", ClienteId, Cli_id);
            // When no row matches, this yields null and not an exception.
            var clientePdv = repositorio.ComandoSql(sqlCredito).DefaultIfEmpty(null).FirstOrDefault();

            if (clientePdv == null)
            {
                return "0";
            }

            string clienteValor;
            if (clientePdv.cli_valorlimitecredito != null)
            {
                // The limit becomes JSON text, so a value of 1500.5 is returned as "1500.5".
                clienteValor = JsonConvert.SerializeObject(clientePdv.cli_valorlimitecredito);
            }
            else
            {
                clienteValor = "0";
            }

            return clienteValor;
        }

        public void BuscarNovosClientesApi()
        {
            // The task is never awaited, so this method returns at once.
            Task.Run(() =>
            {
                try
                {
                    SincronizaDadosAppService SincServe = new SincronizaDadosAppService();
                    SincServe.AtualizarDadosPessoas();
                }
                catch (Exception ex)
                {
                    // Errors are logged here because no caller observes the task.
                    RegistrarLogErro.RegistrarErro(ex);
                }
            });
        }
    }
}
