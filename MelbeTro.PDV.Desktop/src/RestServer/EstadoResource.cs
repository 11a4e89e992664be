/*
 * Returns Estado rows as JSON to authenticated callers, either all of them or only those with a
 * given pse_id from the query string. It runs the same CORS, preflight and authentication sequence
 * as the other resources before its single query.
 */
using Grapevine.Interfaces.Server;
using Grapevine.Server;
using Grapevine.Server.Attributes;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.RestServer.DTO;
using Newtonsoft.Json;
using System.Text;

namespace MelbeTro.PDV.Desktop.RestServer
{
    [RestResource]
    public class EstadoResource
    {
        #region Methods

        [RestRoute(PathInfo = @"/estado")]
        public IHttpContext Estado(IHttpContext context)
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

            var repositorioBase = new RepositorioBase<EstadoDTO>(new BancoDados());
            var query = "SELECT Estado.* FROM Estado ";

            var pseId = context.Request.QueryString.Get("pse_id");
            if (!string.IsNullOrEmpty(pseId))
            {
                // The TryParse result is ignored, so a non-numeric pse_id leaves idPais at 0 and
                // the query becomes WHERE pse_id = 0; because a parsed long is interpolated, only
                // a number ever reaches the SQL.
                long.TryParse(pseId, out var idPais);
                query = query + $" WHERE pse_id = {idPais}";
            }

            // Without pse_id every Estado row is returned, with no paging and no ordering.
            var d = repositorioBase.ComandoSql(query);

            context.Response.ContentType = Grapevine.Shared.ContentType.JSON;
            context.Response.ContentEncoding = Encoding.UTF8;

            context.Response.SendResponse(JsonConvert.SerializeObject(d), false);

            return context;
        }

        #endregion Methods
    }
}
