/*
 * Reads states from the local Estado table. ListarTodos returns the active states of one country
 * as JSON. ListarEstadoDoEmitente returns the state whose abbreviation matches the issuer's UF,
 * taken from LocalAppService.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class EstadoAppService
    {
        private RepositorioBase<Estado> repEstados = new RepositorioBase<Estado>(new Data.Local.BancoDados());

        public string ListarTodos(int codigoPais)
        {
            // Only rows with est_status = 1 are returned; the integer country code is concatenated
            // directly into the query text.
            var sql = "select * from Estado where est_status = 1 and pse_id = " + codigoPais.ToString();

            var estados = new RepositorioBase<Estado>(new Data.Local.BancoDados()).ComandoSql(sql).ToList();

            return JsonConvert.SerializeObject(estados);
        }

        /// <summary>
        /// Retorna o estado do emitente.
        /// </summary>
        public string ListarEstadoDoEmitente()
        {
            //Retorna o UF do emitente
            LocalAppService local = new LocalAppService();            
            var emitente = local.RetornaDadosLocal();

            // Both abbreviations are lowercased, so the match ignores case, for example "SP"
            // matches "sp".
            return JsonConvert.SerializeObject(repEstados.Buscar(e => e.est_sigla.ToLower() == emitente.loc_uf.ToLower()));
        }
    }
}
