/*
 * Looks up Ncm records by code and hands back Buscar's result serialized to a JSON string with
 * JsonConvert.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using Newtonsoft.Json;
using System.Linq.Expressions;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class NcmAppService
    {
        public string BuscarNcm(string codigoNcm)
        {
            // Each call builds a fresh repository and BancoDados, so nothing is kept between
            // lookups.
            var _repositorioLocal = new RepositorioBase<Ncm>(new BancoDados());
            return JsonConvert.SerializeObject(
                       _repositorioLocal.Buscar(n => n.ncm_codigo == codigoNcm)
                   );
        }
    }
}
