/*
 * Serves customer data from the local database over Grapevine HTTP routes: a paged customer
 * search, lookup by CPF or CNPJ, address and phone lists, create and edit, and overdue-installment
 * and credit-limit checks. Every route first appends the same CORS headers. It then answers an
 * OPTIONS preflight with 200 "Ok" and stops, and only after that requires
 * Autenticacao.AutenticaUsuario to pass before touching data. Queries are assembled as SQL text,
 * with quoted values run through EscapaSql and numeric ones through NumeroSql, executed by
 * RepositorioBase<T>.ComandoSql and sent back as UTF-8 JSON. When a search by document finds
 * nothing, ClienteAppService.BuscarClienteApi is called and the identical SQL text is executed a
 * second time.
 */
using Grapevine.Interfaces.Server;
using Grapevine.Server;
using Grapevine.Server.Attributes;
using Grapevine.Shared;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.AppServices;
using MelbeTro.PDV.Desktop.RestServer.DTO;
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace MelbeTro.PDV.Desktop.RestServer
{
    /// <summary>
    /// Grapevine finds this class through RestResource and routes by PathInfo. HttpMethod.ALL lets
    /// every verb reach each method, which is why each one checks for OPTIONS itself.
    /// </summary>
    [RestResource]
    public class ClientesResource
    {
        /// <summary>
        /// Paged customer search joined with each customer's principal address and principal phone.
        /// The LEFT JOINs keep customers lacking either, with those columns returned as null.
        /// </summary>
        [RestRoute(HttpMethod = HttpMethod.ALL, PathInfo = @"/clientes")]
        public IHttpContext DownloadDados(IHttpContext context)
        {
            // Headers are appended before any branch, so the preflight reply, the authentication
            // error and the data reply all carry them.
            context.Response.AppendHeader("Access-Control-Allow-Origin", "*");
            context.Response.AppendHeader("Access-Control-Allow-Methods", "GET, POST, PUT, DELETE, OPTIONS");
            context.Response.AppendHeader("Access-Control-Allow-Headers", "Content-Type, Accept, Authorization");

            // The preflight is answered before authentication and returns no data.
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

            var repClientes = new RepositorioBase<ClienteDTO>(new BancoDados());

            // filtro is quote-escaped for the text LIKE clauses. filtroCpfCnpj keeps the raw value
            // so letters and digits can be extracted from it below. Both are null when the
            // parameter is absent.
            string filtro = EscapaSql(context.Request.QueryString.Get("filtro"));
            string filtroCpfCnpj = context.Request.QueryString.Get("filtro");
            // Both are required. int.Parse at the paging step throws if either is missing or not
            // an integer.
            string nroRegistros = context.Request.QueryString.Get("nroRegistros");
            string pagina = context.Request.QueryString.Get("pagina");

            if (!string.IsNullOrEmpty(filtro))
            {
                // Prefix matches (value%) on foreign id, RG and state registration, and substring
                // matches (%value%) on name, nickname and trade name.
                filtro = $" WHERE Cliente.pes_idestrangeiro LIKE '{filtro}%' OR Cliente.pes_nome LIKE '%{filtro}%' OR Cliente.pef_rg LIKE '{filtro}%' OR Cliente.pef_apelido LIKE '%{filtro}%' OR Cliente.pej_inscricaoestadual LIKE '{filtro}%' OR Cliente.pej_nomefantasia LIKE '%{filtro}%'";
            }

            // Both come from the same parameter. So when this block runs after the one above, its
            // OR clauses extend the WHERE built there, and the CNPJ/CPF columns are compared
            // against the letters-and-digits form of the input.
            if (!string.IsNullOrEmpty(TextoHelper.RetornaLetrasNumeros(filtroCpfCnpj)))
            {
                filtro += $" or Cliente.pej_cnpj LIKE '{ TextoHelper.RetornaLetrasNumeros(filtroCpfCnpj)}%' OR Cliente.pef_cpf LIKE '{TextoHelper.RetornaLetrasNumeros(filtroCpfCnpj)}%'";
            }

            // {filtro} is empty when no filter was sent. The query then returns every customer,
            // and paging happens in memory afterwards.
            string comandoSql = $@"SELECT Cliente.Id, Cliente.cli_id, Cliente.pes_id, Cliente.pes_nome, Cliente.pes_fisicajuridica, Cliente.pes_idestrangeiro, Cliente.pef_cpf, Cliente.pej_cnpj, 
                                  Cliente.pef_datanascimento, Cliente.pef_sexo, Cliente.pef_rg,
                                  ClienteTelefone.psc_numero,
                                  ClienteEndereco.pee_cep, ClienteEndereco.pee_cidade, ClienteEndereco.pee_bairro, ClienteEndereco.pee_endereco, ClienteEndereco.pee_numero, 
                                  ClienteEndereco.pee_complemento, ClienteEndereco.pee_referencia, ClienteEndereco.pee_uf, Cliente.cli_vendasomenteavista
                                  FROM Cliente  
                                  LEFT JOIN ClienteEndereco ON (Cliente.Id = ClienteEndereco.ClienteId AND ClienteEndereco.pee_enderecoprincipal = 1)
                                  LEFT JOIN ClienteTelefone ON (Cliente.Id = ClienteTelefone.ClienteId AND ClienteTelefone.psc_principal = 1){filtro}";

            var lista = repClientes.ComandoSql(comandoSql);

            // Fallback only when the local search found nothing and a filter was given. The input
            // is tried first as a CPF and then as a CNPJ, and after a successful lookup call the
            // same SQL is run again.
            if (lista.Count() == 0 && !string.IsNullOrEmpty(filtroCpfCnpj))
            {
                string cpfCnpj = string.Empty;

                if (!string.IsNullOrEmpty(TextoHelper.RetornaNumeros(filtroCpfCnpj)))
                {
                    try
                    {
                        // An exception here, whether from building the CPF or from the lookup,
                        // sends control to the CNPJ attempt. A CPF that builds and is looked up
                        // without error skips the CNPJ attempt even if the rerun still finds
                        // nothing.
                        cpfCnpj = new CPF(TextoHelper.RetornaNumeros(filtroCpfCnpj)).Numero;

                        var appServices = new ClienteAppService();
                        appServices.BuscarClienteApi(cpfCnpj);
                        lista = repClientes.ComandoSql(comandoSql);
                    }
                    catch (Exception)
                    {
                        try
                        {
                            // The CNPJ is built from letters and digits, not digits only as for
                            // the CPF. Any failure here is swallowed, leaving lista empty.
                            cpfCnpj = new CNPJ(TextoHelper.RetornaLetrasNumeros(filtroCpfCnpj)).Numero;

                            var appServices = new ClienteAppService();
                            appServices.BuscarClienteApi(cpfCnpj);
                            lista = repClientes.ComandoSql(comandoSql);
                        }
                        catch
                        { }
                    }
                }
            }

            // Pages start at 1. For example, pagina=3 and nroRegistros=20 skips (3-1)*20 = 40 rows
            // and returns rows 41 to 60. pagina=0 gives a negative Skip, which LINQ treats as
            // zero.
            var listaPaginacao = lista.Skip((int.Parse(pagina) - 1) * int.Parse(nroRegistros)).Take(int.Parse(nroRegistros));

            context.Response.ContentType = ContentType.JSON;
            context.Response.ContentEncoding = Encoding.UTF8;
            context.Response.SendResponse(JsonConvert.SerializeObject(listaPaginacao));

            return context;
        }

        /// <summary>
        /// Edits a customer from the JSON request body through ClienteAppService.Editar and echoes
        /// the resulting Cliente as JSON. An empty body gets 404 with an empty response.
        /// </summary>
        [RestRoute(HttpMethod = HttpMethod.ALL, PathInfo = @"/alterar")]
        public IHttpContext alterar(IHttpContext context)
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

            var clienteJson = context.Request.Payload;

            if (!string.IsNullOrEmpty(clienteJson))
            {
                var appServices = new ClienteAppService();
                // The second argument is true here. incluir passes false to Incluir.
                Cliente cliente = appServices.Editar(clienteJson, true);

                context.Response.ContentType = ContentType.JSON;
                context.Response.ContentEncoding = Encoding.UTF8;
                context.Response.SendResponse(JsonConvert.SerializeObject(cliente));

                return context;
            }
            else
            {
                context.Response.StatusCode = HttpStatusCode.NotFound;
                context.Response.SendResponse("");

                return context;
            }
        }

        /// <summary>
        /// Creates a customer from the JSON request body through ClienteAppService.Incluir and
        /// echoes the resulting Cliente as JSON. An empty body gets 404 with an empty response.
        /// </summary>
        [RestRoute(HttpMethod = HttpMethod.ALL, PathInfo = @"/incluir")]
        public IHttpContext incluir(IHttpContext context)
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

            var clienteJson = context.Request.Payload;

            if (!string.IsNullOrEmpty(clienteJson))
            {
                var appServices = new ClienteAppService();
                Cliente cliente = appServices.Incluir(clienteJson, false);

                context.Response.ContentType = ContentType.JSON;
                context.Response.ContentEncoding = Encoding.UTF8;
                context.Response.SendResponse(JsonConvert.SerializeObject(cliente));

                return context;
            }
            else
            {
                context.Response.StatusCode = HttpStatusCode.NotFound;
                context.Response.SendResponse("");

                return context;
            }
        }

        /// <summary>
        /// Exact lookup by the cpf or cnpj query parameter, returning whole Cliente rows mapped to
        /// ClienteDTO, with a remote lookup and retry when nothing is found.
        /// </summary>
        [RestRoute(HttpMethod = HttpMethod.ALL, PathInfo = @"/buscar")]
        public IHttpContext Buscar(IHttpContext context)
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

            var repClientes = new RepositorioBase<ClienteDTO>(new BancoDados());

            string cpf = context.Request.QueryString.Get("cpf");
            string cnpj = context.Request.QueryString.Get("cnpj");

            // If neither parameter is sent, no WHERE is added and every customer is returned.
            string comandoSql = "SELECT Cliente.* FROM Cliente ";

            if (!string.IsNullOrEmpty(cpf))
            {
                // The value is compared exactly as sent, with quotes doubled, so its formatting
                // must match what is stored.
                comandoSql += " WHERE Cliente.pef_cpf = '" + EscapaSql(cpf) + "'";
            }

            if (!string.IsNullOrEmpty(cnpj))
            {
                comandoSql += " WHERE Cliente.pej_cnpj = '" + EscapaSql(cnpj) + "'";
            }

            var lista = repClientes.ComandoSql(comandoSql);

            // On an empty result, cnpj wins over cpf when both are given, because it is assigned
            // last. With neither parameter, an empty string is still passed to BuscarClienteApi.
            if (lista.Count() == 0)
            {
                string cpfCnpj = string.Empty;

                if (!string.IsNullOrEmpty(cpf))
                {
                    cpfCnpj = cpf;
                }

                if (!string.IsNullOrEmpty(cnpj))
                {
                    cpfCnpj = cnpj;
                }

                ClienteAppService appServices = new ClienteAppService();
                appServices.BuscarClienteApi(cpfCnpj);

                //nova tentativa
                lista = repClientes.ComandoSql(comandoSql);

                // The retried list is sent even if it is still empty, which serializes as [].
                context.Response.ContentType = ContentType.JSON;
                context.Response.ContentEncoding = Encoding.UTF8;
                context.Response.SendResponse(JsonConvert.SerializeObject(lista));

                return context;
            }

            context.Response.ContentType = ContentType.JSON;
            context.Response.ContentEncoding = Encoding.UTF8;
            context.Response.SendResponse(JsonConvert.SerializeObject(lista));

            return context;
        }

        /// <summary>
        /// Lists addresses by ClienteId, by pes_id, or by both combined with OR. With neither
        /// parameter, every address row is returned.
        /// </summary>
        [RestRoute(HttpMethod = HttpMethod.ALL, PathInfo = @"/enderecocliente")]
        public IHttpContext EnderecoCliente(IHttpContext context)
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

            RepositorioBase<ClienteEnderecoDTO> repClienteEnderecoDTO = new RepositorioBase<ClienteEnderecoDTO>(new BancoDados());

            string clienteId = context.Request.QueryString.Get("ClienteId");
            string pes_id = context.Request.QueryString.Get("pes_id");

            string comandoSql = @"SELECT ClienteEndereco.Id, ClienteEndereco.pee_id, ClienteEndereco.ClienteId, ClienteEndereco.pes_id,
                           ClienteEndereco.tpe_id, ClienteEndereco.pse_id, ClienteEndereco.pee_cep, ClienteEndereco.pee_cidade,
                           ClienteEndereco.pee_bairro, ClienteEndereco.pee_endereco, ClienteEndereco.pee_numero, ClienteEndereco.pee_complemento, ClienteEndereco.pee_referencia,
                           ClienteEndereco.pee_uf, ClienteEndereco.pee_enderecoprincipal
                           FROM ClienteEndereco ";
            if (!string.IsNullOrEmpty(clienteId))
            {
                // NumeroSql turns a non-numeric id into NULL. An equality test against NULL is
                // never true, so ClienteId=abc yields an empty list.
                comandoSql += " WHERE ClienteEndereco.ClienteId = " + NumeroSql(clienteId);
            }

            if (!string.IsNullOrEmpty(pes_id))
            {
                // WHERE is written only once: pes_id opens it when ClienteId is absent and
                // otherwise extends it with OR.
                if (string.IsNullOrEmpty(clienteId))
                {
                    comandoSql += " WHERE ClienteEndereco.pes_id = " + NumeroSql(pes_id);
                }
                else
                {
                    comandoSql += " OR ClienteEndereco.pes_id = " + NumeroSql(pes_id);
                }
            }

            var lista = repClienteEnderecoDTO.ComandoSql(comandoSql);

            context.Response.ContentType = ContentType.JSON;
            context.Response.ContentEncoding = Encoding.UTF8;
            context.Response.SendResponse(JsonConvert.SerializeObject(lista));

            return context;
        }

        /// <summary>
        /// Lists phones by ClienteId, by pes_id, or both combined with OR, using the same WHERE/OR
        /// assembly and NumeroSql conversion as EnderecoCliente. With neither parameter, every
        /// phone row is returned.
        /// </summary>
        [RestRoute(HttpMethod = HttpMethod.ALL, PathInfo = @"/telefonecliente")]
        public IHttpContext TelefoneCliente(IHttpContext context)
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

            RepositorioBase<ClienteTelefoneDTO> repClienteTelefoneDTO = new RepositorioBase<ClienteTelefoneDTO>(new BancoDados());

            string clienteId = context.Request.QueryString.Get("ClienteId");
            string pes_id = context.Request.QueryString.Get("pes_id");

            string comandoSql = $@" SELECT ClienteTelefone.Id, ClienteTelefone.psc_id, ClienteTelefone.ClienteId, ClienteTelefone.pes_id,
                            ClienteTelefone.tpt_id, ClienteTelefone.psc_numero, ClienteTelefone.psc_ramal, ClienteTelefone.psc_principal, ClienteTelefone.psc_observacao
                            FROM ClienteTelefone ";
            if (!string.IsNullOrEmpty(clienteId))
            {
                comandoSql += " WHERE ClienteTelefone.ClienteId = " + NumeroSql(clienteId);
            }

            if (!string.IsNullOrEmpty(pes_id))
            {
                if (string.IsNullOrEmpty(clienteId))
                {
                    comandoSql += " WHERE ClienteTelefone.pes_id = " + NumeroSql(pes_id);
                }
                else
                {
                    comandoSql += " OR ClienteTelefone.pes_id = " + NumeroSql(pes_id);
                }
            }

            var lista = repClienteTelefoneDTO.ComandoSql(comandoSql);

            context.Response.ContentType = ContentType.JSON;
            context.Response.ContentEncoding = Encoding.UTF8;
            context.Response.SendResponse(JsonConvert.SerializeObject(lista));

            return context;
        }

        /// <summary>
        /// Answers true or false. The service's JSON string is parsed as an array, and true means
        /// it has at least one element.
        /// </summary>
        [RestRoute(HttpMethod = HttpMethod.ALL, PathInfo = @"/possuiparcelasematraso")]
        public IHttpContext PossuiParcelasEmAtraso(IHttpContext context)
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

            string cpPesId = context.Request.QueryString.Get("pessoaId");

            if (!string.IsNullOrEmpty(cpPesId))
            {
                // Any failure is reported as false rather than as an error response. This includes
                // a pessoaId that long.Parse rejects, a service exception, or a reply that is not
                // a JSON array.
                try
                {
                    ClienteAppService clienteAppService = new ClienteAppService();
                    var obj = JsonConvert.DeserializeObject<System.Collections.Generic.List<object>>(clienteAppService.VerificarParcelasEmAtraso(long.Parse(cpPesId)));

                    var possuiParcelasEmAtraso = false;
                    if (obj.Count > 0)
                        possuiParcelasEmAtraso = true;

                    context.Response.ContentType = ContentType.JSON;
                    context.Response.ContentEncoding = Encoding.UTF8;
                    context.Response.SendResponse(JsonConvert.SerializeObject(possuiParcelasEmAtraso));

                    return context;
                }
                catch (Exception)
                {
                    context.Response.ContentType = ContentType.JSON;
                    context.Response.ContentEncoding = Encoding.UTF8;
                    context.Response.SendResponse(JsonConvert.SerializeObject(false));

                    return context;
                }
            }
            else
            {
                // A missing pessoaId also yields false.
                context.Response.ContentType = ContentType.JSON;
                context.Response.ContentEncoding = Encoding.UTF8;
                context.Response.SendResponse(JsonConvert.SerializeObject(false));

                return context;
            }
        }

        /// <summary>
        /// Returns the service's string result serialized as a JSON string, so it arrives quoted.
        /// Failure or a missing pessoaId returns the number 0 instead, so callers may receive
        /// either a string or a number.
        /// </summary>
        [RestRoute(HttpMethod = HttpMethod.ALL, PathInfo = @"/limitecreditodisponivel")]
        public IHttpContext LimiteCreditoDisponivel(IHttpContext context)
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

            string cpPesId = context.Request.QueryString.Get("pessoaId");

            if (!string.IsNullOrEmpty(cpPesId))
            {
                try
                {
                    ClienteAppService clienteAppService = new ClienteAppService();
                    // long.Parse throws on a non-numeric pessoaId, which lands in the catch and
                    // returns 0.
                    string limiteCreditoDisponivel = clienteAppService.LimiteCreditoDisponivel(long.Parse(cpPesId));

                    context.Response.ContentType = ContentType.JSON;
                    context.Response.ContentEncoding = Encoding.UTF8;
                    context.Response.SendResponse(JsonConvert.SerializeObject(limiteCreditoDisponivel));

                    return context;
                }
                catch (Exception)
                {
                    context.Response.ContentType = ContentType.JSON;
                    context.Response.ContentEncoding = Encoding.UTF8;
                    context.Response.SendResponse(JsonConvert.SerializeObject(0));

                    return context;
                }
            }
            else
            {
                context.Response.ContentType = ContentType.JSON;
                context.Response.ContentEncoding = Encoding.UTF8;
                context.Response.SendResponse(JsonConvert.SerializeObject(0));

                return context;
            }
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a '...' SQL literal; O'Brien becomes
        /// O''Brien. Null passes through as null.
        /// </summary>
        private static string EscapaSql(string valor)
        {
            return valor?.Replace("'", "''");
        }

        /// <summary>
        /// The value is parsed as a long and re-rendered, so only an optional minus sign and digits
        /// reach the SQL. " 42 " becomes 42, and anything unparsable or out of long range becomes
        /// the literal NULL.
        /// </summary>
        private static string NumeroSql(string valor)
        {
            long numero;
            return long.TryParse(valor, out numero) ? numero.ToString() : "NULL";
        }
    }
}
