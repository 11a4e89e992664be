/*
 * Serializes every GrauParentesco row that ListarTodos returns into a JSON array, using a
 * repository created for each call over a new BancoDados.
 */
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using Newtonsoft.Json;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class GrauParentescoAppService
    {
        public string ListarTodos()
        {
            RepositorioBase<GrauParentesco> _repositorioGrupo = new RepositorioBase<GrauParentesco>(new MelbeTro.Data.Local.BancoDados());
            return JsonConvert.SerializeObject(_repositorioGrupo.ListarTodos().ToList());
        }
    }
}
