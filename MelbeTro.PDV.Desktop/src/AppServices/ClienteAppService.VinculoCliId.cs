/*
 * Sets a stored client's cli_id from a dynamic payload and saves the change through the client
 * repository.
 */
using System.Dynamic;
using Newtonsoft.Json;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Agents;
using Newtonsoft.Json.Linq;
using MelbeTro.Helpers;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public partial class ClienteAppService
    {
        public bool VincularCli_id(int codigoCliente, dynamic dados)
        {
            var cliente = this._repositorioCliente.BuscarPorId(codigoCliente);
            // The cli_id member of dados is looked up at runtime, so a payload without it throws
            // here instead of failing to compile.
            cliente.cli_id = dados.cli_id;
            this._repositorioCliente.Editar(cliente);
            return true;
        }
    }
}
