/*
 * Lists active payment conditions as JSON over an authenticated Grapevine route, using the same
 * CORS headers and OPTIONS preflight handling as the other resources. Optional filters on
 * description text and payment-method id are escaped with EscapaSql and appended as AND clauses
 * after the fixed active-only WHERE.
 */
using Grapevine.Interfaces.Server;
using Grapevine.Server;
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
    public class CondicaoPagamentoResouce
    {
        [RestRoute(HttpMethod = HttpMethod.ALL, PathInfo = @"/condicaopagamento")]
        public IHttpContext DownloadDados(IHttpContext context)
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

            if (!Autenticacao.AutenticaUsuario(context))
            {
                return Autenticacao.RetornaErroAutenticacao(context);
            }

            var repCondicaoPagamento = new RepositorioBase<CondicaoPagamentoDTO>(new BancoDados());

            string filtro = context.Request.QueryString.Get("filtro");
            string forPreId = context.Request.QueryString.Get("idFormaPagamento");
            string nroRegistros = context.Request.QueryString.Get("nroRegistros");
            string pagina = context.Request.QueryString.Get("pagina");

            // Each parameter is replaced by its own SQL fragment, or left null or empty, which
            // interpolates as nothing.
            if (!string.IsNullOrEmpty(forPreId))
            {
                // The id is compared as a quoted string literal rather than a number.
                forPreId = $" AND FormaPgtoCondicaoPgto.fpg_id = '{EscapaSql(forPreId)}'";
            }

            if (!string.IsNullOrEmpty(filtro))
            {
                // Substring match: filtro=vista matches any description containing "vista".
                filtro = $" AND CondicaoPagamento.cpg_descricao LIKE '%{EscapaSql(filtro)}%'";
            }

            // With no filters only cpg_ativo = 1 applies. Because of the INNER JOIN, a condition
            // linked to three payment methods appears three times when idFormaPagamento is absent,
            // and a condition linked to none never appears.
            string comandoSql = $@"SELECT CondicaoPagamento.cpg_id, CondicaoPagamento.cpg_descricao 
                            FROM CondicaoPagamento
                            INNER JOIN FormaPgtoCondicaoPgto ON (CondicaoPagamento.cpg_id = FormaPgtoCondicaoPgto.cpg_id)
                            WHERE CondicaoPagamento.cpg_ativo = 1 {filtro} {forPreId}";

            var lista = repCondicaoPagamento.ComandoSql(comandoSql);

            context.Response.ContentType = ContentType.JSON;
            context.Response.ContentEncoding = Encoding.UTF8;
            context.Response.SendResponse(JsonConvert.SerializeObject(lista));

            return context;
        }

        /// <summary>
        /// Same quote-doubling as in ClientesResource. It is called only after the IsNullOrEmpty
        /// checks, so it never receives null here.
        /// </summary>
        private static string EscapaSql(string valor)
        {
            return valor?.Replace("'", "''");
        }
    }
}
