/*
 * Lists every EstadoCivil row through a raw SQL query on the local database and returns them
 * serialized as JSON, with no filter and no ORDER BY.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class EstadoCivilAppService
    {
        private RepositorioBase<EstadoCivil> _repositorio = new RepositorioBase<EstadoCivil>(new Data.Local.BancoDados());

        public string ListarTodos()
        {
            var sql = "select * from EstadoCivil";                          

            var EstadoCivil = _repositorio.ComandoSql(sql).ToList();
            return JsonConvert.SerializeObject(EstadoCivil);
        }
    }
}
