/*
 * Lists EstadoCivil rows (ecv_id, ecv_descricao) as JSON for authenticated callers, always split
 * into pages and optionally narrowed by a description prefix. The query string drives everything:
 * filtro becomes a WHERE clause, while pagina and nroRegistros pick the slice returned.
 */
using Grapevine.Interfaces.Server;
using Grapevine.Server;
using Grapevine.Server.Attributes;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.RestServer.DTO;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Text;

namespace MelbeTro.PDV.Desktop.RestServer
{
    [RestResource]
    public class EstadoCivilResource
    {
        #region Methods

        [RestRoute(PathInfo = @"/estadocivil")]
        public IHttpContext DownloadDados(IHttpContext context)
        {
            context.Response.AppendHeader("Access-Control-Allow-Origin", "*");
            context.Response.AppendHeader("Access-Control-Allow-Methods", "GET, POST, PUT, DELETE, OPTIONS");
            context.Response.AppendHeader("Access-Control-Allow-Headers", "Content-Type, Accept, Authorization");

            if (context.Request.HttpMethod == Grapevine.Shared.HttpMethod.OPTIONS)
            {
                context.Response.StatusCode = Grapevine.Shared.HttpStatusCode.Ok;
                context.Response.SendResponse("Ok", false);

                return context;
            }

            if (!Autenticacao.AutenticaUsuario(context))
            {
                return Autenticacao.RetornaErroAutenticacao(context);
            }

            var repositorioBase = new RepositorioBase<EstadoCivilDTO>(new BancoDados());

            var filtro = context.Request.QueryString.Get("filtro");
            var nroRegistros = context.Request.QueryString.Get("nroRegistros");
            var pagina = context.Request.QueryString.Get("pagina");

            if (!string.IsNullOrEmpty(filtro))
            {
                // Single quotes are doubled so the text stays inside the SQL literal, e.g. O'Neil
                // becomes O''Neil; the single trailing % makes this a prefix match, not a
                // substring match.
                filtro = $" WHERE EstadoCivil.ecv_descricao LIKE '{filtro.Replace("'", "''")}%' ";
            }
            string query = "SELECT EstadoCivil.ecv_id, EstadoCivil.ecv_descricao FROM EstadoCivil " + filtro;

            // Paging is applied to what ComandoSql returns, not in the SQL text: pagina=3 with
            // nroRegistros=10 skips 20 rows and takes rows 21 to 30. Both parameters are required,
            // because int.Parse throws when either is missing or not a number.
            var e = repositorioBase.ComandoSql(query).Skip((int.Parse(pagina) - 1) * int.Parse(nroRegistros)).Take(int.Parse(nroRegistros));


            context.Response.ContentType = Grapevine.Shared.ContentType.JSON;
            context.Response.ContentEncoding = Encoding.UTF8;

            context.Response.SendResponse(JsonConvert.SerializeObject(e), false);

            return context;
        }

        #endregion Methods
    }
}
