/*
 * Reads every TipoTelefone row whose tpt_ativo is 1 through a new repository over a fresh
 * BancoDados.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Repositorios;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class TipoTelefoneAppService
    {
        public string ListarTodos()
        {
            string querySql = "select * from TipoTelefone where tpt_ativo = 1";

            var dados = new RepositorioBase<Data.Local.Entidades.TipoTelefone>(new BancoDados()).ComandoSql(querySql);

            // The rows are returned as a JSON array string, which is "[]" when no type is active.
            return JsonConvert.SerializeObject(dados.ToList());
        }
    }
}
