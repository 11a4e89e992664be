/*
 * Loads every row of the Pais table and returns them serialized as a JSON array.
 */
using System.Linq;
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class PaisAppService
    {
        public string ListarTodos()
        {
            RepositorioBase<Pais> repositorio = new RepositorioBase<Pais>(new BancoDados());

            var sqlBusca = "select * from Pais";

            // select * fills all Pais columns from the raw SQL call; ToList materializes them
            // before serializing.
            var listaPais = repositorio.ComandoSql(sqlBusca).ToList();

            return JsonConvert.SerializeObject(listaPais);
        }
    }
}
