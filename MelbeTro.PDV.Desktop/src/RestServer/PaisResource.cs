/*
 * Returns Pais rows as JSON to authenticated callers, either all of them or only those whose
 * pse_codigobacen equals the codigobacen query value. It repeats the CORS, preflight and
 * authentication steps used by the other resources before running a single query.
 */
using Grapevine.Interfaces.Server;
using Grapevine.Server;
using Grapevine.Server.Attributes;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Data.Local;
using MelbeTro.PDV.Desktop.RestServer.DTO;
using Newtonsoft.Json;
using System.Text;

namespace MelbeTro.PDV.Desktop.RestServer
{
    [RestResource]
    public class PaisResource
    {
        [RestRoute(PathInfo = @"/pais")]
        public IHttpContext Pais(IHttpContext context)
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

            var repositorioBase = new RepositorioBase<PaisDTO>(new BancoDados());
            var query = "SELECT Pais.* FROM Pais ";

            var codigobacen = context.Request.QueryString.Get("codigobacen");
            if (!string.IsNullOrEmpty(codigobacen))
            {
                // The value goes into a quoted literal with single quotes doubled, e.g. a'b
                // becomes a''b; an absent or empty codigobacen skips this clause and every Pais
                // row is returned.
                query = query + $" WHERE pse_codigobacen = '{codigobacen.Replace("'", "''")}'";
            }

            // The rows are sent as they come, with no paging and no ordering.
            var d = repositorioBase.ComandoSql(query);

            context.Response.ContentType = Grapevine.Shared.ContentType.JSON;
            context.Response.ContentEncoding = Encoding.UTF8;

            context.Response.SendResponse(JsonConvert.SerializeObject(d), false);

            return context;
        }
    }
}
