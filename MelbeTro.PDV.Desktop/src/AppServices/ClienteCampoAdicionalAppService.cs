/*
 * Turns a client's additional-field rows into a JSON string: it builds a SELECT filtered on
 * ClienteId, runs it through a repository on a new BancoDados, and serializes the result.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using Newtonsoft.Json;
using System.Linq;
using System.Windows.Forms;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class ClienteCampoAdicionalAppService
    {
        RepositorioBase<ClienteCampoAdicional> repositorio = new RepositorioBase<ClienteCampoAdicional>(new BancoDados());

        public string Listar(int idCodigoCliente)
        {
            var script = "SELECT * from ClienteCampoAdicional where ClienteId = " + idCodigoCliente;

            var consulta = repositorio.ComandoSql(script);

            // The query result is serialized as it comes back, with no mapping to a DTO.
            return JsonConvert.SerializeObject(consulta);
        }
    }
}
