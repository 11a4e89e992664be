/*
 * Exposes active FormaPagamento rows (fpg_ativo = 1) as JSON for authenticated callers through two
 * routes that share one query shape. /formapagamento can narrow by a description substring and
 * drops payment type 5 when the caller states that no client is set. /formapagamentoapenasavista
 * applies the same description filter but always keeps only types 1 and 4. Each handler appends
 * optional AND clauses to a fixed WHERE and returns every matching row without paging.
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
    public class FormaPagamentoResouce
    {
        #region Methods

        [RestRoute(PathInfo = @"/formapagamento")]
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

            var filtro = context.Request.QueryString.Get("filtro");
            var nroRegistros = context.Request.QueryString.Get("nroRegistros");
            var pagina = context.Request.QueryString.Get("pagina");
            var clienteinformado = context.Request.QueryString.Get("clienteinformado");
            var repositorioBase = new RepositorioBase<FormaPagamentoDTO>(new BancoDados());

            if (!string.IsNullOrEmpty(filtro))
            {
                // The clause starts with AND because the base query always has a WHERE on
                // fpg_ativo; % on both sides makes it a substring match, and doubled quotes keep
                // the text inside the literal.
                filtro = $" AND FormaPagamento.fpg_descricao LIKE '%{filtro.Replace("'", "''")}%'";
            }

            // There is no ORDER BY, so rows come back in whatever order the database yields them.
            string query = @"SELECT FormaPagamento.fpg_id, FormaPagamento.fpg_descricao, FormaPagamento.fpg_condicaopadrao, FormaPagamento.fpg_principal, FormaPagamento.fpg_tipopagamento, FormaPagamento.fpg_descontopadrao
                           FROM FormaPagamento
                           WHERE FormaPagamento.fpg_ativo = 1 " + filtro;

            // Only an explicit false removes type 5: an absent clienteinformado or true leaves the
            // list as is, and a value bool.Parse cannot read, such as yes, throws.
            if (!string.IsNullOrEmpty(clienteinformado) && !bool.Parse(clienteinformado))
            {
                // This is appended after the optional description filter, so the two conditions
                // combine with AND.
                query = query + " and FormaPagamento.fpg_tipopagamento not in(5) ";
            }
            var d = repositorioBase.ComandoSql(query);

            context.Response.ContentType = Grapevine.Shared.ContentType.JSON;
            context.Response.ContentEncoding = Encoding.UTF8;

            context.Response.SendResponse(JsonConvert.SerializeObject(d), false);

            return context;
        }

        [RestRoute(PathInfo = @"/formapagamentoapenasavista")]
        public IHttpContext FormaPagamentoApenasAVista(IHttpContext context)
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

            var filtro = context.Request.QueryString.Get("filtro");
            var nroRegistros = context.Request.QueryString.Get("nroRegistros");
            var pagina = context.Request.QueryString.Get("pagina");
            var repositorioBase = new RepositorioBase<FormaPagamentoDTO>(new BancoDados());

            if (!string.IsNullOrEmpty(filtro))
            {
                // Same substring filter as /formapagamento, with quotes doubled the same way.
                filtro = $" AND FormaPagamento.fpg_descricao LIKE '%{filtro.Replace("'", "''")}%'";
            }

            string query = @"SELECT FormaPagamento.fpg_id, FormaPagamento.fpg_descricao, FormaPagamento.fpg_condicaopadrao, FormaPagamento.fpg_principal, FormaPagamento.fpg_tipopagamento, FormaPagamento.fpg_descontopadrao
                           FROM FormaPagamento
                           WHERE FormaPagamento.fpg_ativo = 1 " + filtro;

            // The type restriction is applied with no clienteinformado check, so this route never
            // returns a type other than 1 or 4.
            query = query + " and FormaPagamento.fpg_tipopagamento in(1, 4) ";

            var d = repositorioBase.ComandoSql(query);

            context.Response.ContentType = Grapevine.Shared.ContentType.JSON;
            context.Response.ContentEncoding = Encoding.UTF8;

            context.Response.SendResponse(JsonConvert.SerializeObject(d), false);

            return context;
        }
        #endregion Methods
    }
}
