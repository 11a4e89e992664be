/*
 * Returns every phone type, id and description, as a JSON array, after the same CORS preflight
 * handling and Autenticacao check as the other resources.
 */
using Grapevine.Interfaces.Server;
using Grapevine.Server.Attributes;
using Grapevine.Shared;
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.RestServer.DTO;
using System.Text;

namespace MelbeTro.PDV.Desktop.RestServer
{
    [RestResource]
    public class TipoTelefoneResource
    {
        /// <summary>
        /// HttpMethod.ALL routes every verb here, so any method except OPTIONS gets the full list
        /// once authenticated.
        /// </summary>
        [RestRoute(HttpMethod = HttpMethod.ALL, PathInfo = "/tipotelefone")]
        public IHttpContext TipoTelefone(IHttpContext context)
        {
            context.Response.AppendHeader("Access-Control-Allow-Origin", "*");
            context.Response.AppendHeader("Access-Control-Allow-Methods", "GET, POST, PUT, DELETE, OPTIONS");
            context.Response.AppendHeader("Access-Control-Allow-Headers", "Content-Type, Accept, Authorization");

            if (context.Request.HttpMethod == HttpMethod.OPTIONS)
            {
                context.Response.StatusCode = HttpStatusCode.Ok;
                context.Response.SendResponse("Ok");
                return context;
            }

            var usuario_valido = Autenticacao.AutenticaUsuario(context);

            if (!usuario_valido)
            {
                return Autenticacao.RetornaErroAutenticacao(context);
            }

            var repositorio = new RepositorioBase<TipoTelefoneDTO>(new BancoDados());


            // Nothing from the request reaches the SQL, so the reply is the whole TipoTelefone
            // table in whatever order the database yields.
            var sql = @"SELECT TipoTelefone.tpt_id, TipoTelefone.tpt_descricao FROM TipoTelefone ";

            var resultado = repositorio.ComandoSql(sql);

            context.Response.ContentType = ContentType.JSON;
            context.Response.ContentEncoding = Encoding.UTF8;

            context.Response.SendResponse(JsonConvert.SerializeObject(resultado));

            return context;
        }
    }
}
