/*
 * Serves two authenticated, read-only JSON endpoints about the Empresa this point of sale is tied
 * to: /empresa returns the Empresa names plus the LocaisEmpresa address fields linked from the Pdv
 * table, and /parametrosempresa returns par_descritivopromissoria. Both handlers run the same
 * steps in the same order. They add CORS headers, answer an OPTIONS preflight at once, and check
 * credentials through Autenticacao. Then they run one SQL query through a new RepositorioBase over
 * a new BancoDados and send the first row as UTF-8 JSON.
 */
using Grapevine.Interfaces.Server;
using Grapevine.Server;
using Grapevine.Server.Attributes;
using Grapevine.Shared;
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
    public class EmpresaResource
    {
        #region Methods

        [RestRoute(PathInfo = @"/empresa")]
        public IHttpContext DadosEmpresa(IHttpContext context)
        {
            // The CORS headers are added before any branch, so the preflight reply, the
            // authentication error and the data reply all carry them.
            context.Response.AppendHeader("Access-Control-Allow-Origin", "*");
            context.Response.AppendHeader("Access-Control-Allow-Methods", "GET, POST, PUT, DELETE, OPTIONS");
            context.Response.AppendHeader("Access-Control-Allow-Headers", "Content-Type, Accept, Authorization");

            // Preflight is answered before authentication because browsers send it without the
            // Authorization header.
            if (context.Request.HttpMethod == HttpMethod.OPTIONS)
            {
                context.Response.StatusCode = Grapevine.Shared.HttpStatusCode.Ok;
                context.Response.SendResponse("Ok", false);

                return context;
            }

            if (!Autenticacao.AutenticaUsuario(context))
            {
                return Autenticacao.RetornaErroAutenticacao(context);
            }

            var repositorioBase = new RepositorioBase<EmpresaDTO>(new BancoDados());

            // Pdv reaches Empresa through emp_id and LocaisEmpresa through loc_id, so the row
            // describes the location the Pdv row points at; a Pdv row missing either match
            // produces no row.
            string query = @"select Empresa.emp_nomefantasia, Empresa.emp_razaosocial, 
                           LocaisEmpresa.loc_id, LocaisEmpresa.loc_descricao, LocaisEmpresa.loc_cnpj, LocaisEmpresa.loc_cidade, LocaisEmpresa.loc_uf, LocaisEmpresa.loc_bairro, LocaisEmpresa.loc_logradouro,
                           LocaisEmpresa.loc_complemento, LocaisEmpresa.loc_pontoreferencia, LocaisEmpresa.loc_numeroestabelecimento, LocaisEmpresa.loc_telefone
                           from Pdv
                           inner join Empresa on (pdv.emp_id = Empresa.emp_id)
                           inner join LocaisEmpresa on (pdv.loc_id = LocaisEmpresa.loc_id)";

            // Only the first row is used, and with no ORDER BY it is whichever the database
            // returns first; with no row, d is null and the body is the JSON literal null.
            var d = repositorioBase.ComandoSql(query).FirstOrDefault();


            context.Response.ContentType = Grapevine.Shared.ContentType.JSON;
            context.Response.ContentEncoding = System.Text.Encoding.UTF8;

            context.Response.SendResponse(JsonConvert.SerializeObject(d), false);

            return context;
        }
        [RestRoute(PathInfo = @"/parametrosempresa")]
        public IHttpContext ParametrosEmpresa(IHttpContext context)
        {
            context.Response.AppendHeader("Access-Control-Allow-Origin", "*");
            context.Response.AppendHeader("Access-Control-Allow-Methods", "GET, POST, PUT, DELETE, OPTIONS");
            context.Response.AppendHeader("Access-Control-Allow-Headers", "Content-Type, Accept, Authorization");

            if (context.Request.HttpMethod == HttpMethod.OPTIONS)
            {
                context.Response.StatusCode = Grapevine.Shared.HttpStatusCode.Ok;
                context.Response.SendResponse("Ok", false);

                return context;
            }

            if (!Autenticacao.AutenticaUsuario(context))
            {
                return Autenticacao.RetornaErroAutenticacao(context);
            }

            var repositorioBase = new RepositorioBase<ParametrosEmpresaDTO>(new BancoDados());

            // The inner join keeps only ParametrosEmpresa rows whose emp_id exists in Empresa, and
            // FirstOrDefault below takes the first of them, or null when there is none.
            string query = @"select ParametrosEmpresa.par_descritivopromissoria
                           from ParametrosEmpresa
                           inner join Empresa on (ParametrosEmpresa.emp_id = Empresa.emp_id)";

            var d = repositorioBase.ComandoSql(query).FirstOrDefault();


            context.Response.ContentType = Grapevine.Shared.ContentType.JSON;
            context.Response.ContentEncoding = System.Text.Encoding.UTF8;

            context.Response.SendResponse(JsonConvert.SerializeObject(d), false);

            return context;
        }
        #endregion
    }
}
