/*
 * Serves Grapevine GET routes for users, sellers, login and manager-password checks. Every handler
 * first appends CORS headers allowing any origin, and a request whose method is OPTIONS is
 * answered with "Ok" before any other work. Most routes then call Autenticacao.AutenticaUsuario
 * and return its error response on failure. /login, /testeConexao and /senhagerencial skip that
 * check. Data comes from a RepositorioBase built on a new BancoDados for each request and is sent
 * back as UTF-8 JSON.
 */
using Grapevine.Interfaces.Server;
using Grapevine.Server;
using Grapevine.Server.Attributes;
using Grapevine.Shared;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop.RestServer.DTO;
using MelbeTro.PDV.Desktop.Util;
using System;
using System.Linq;
using System.Text;

namespace MelbeTro.PDV.Desktop.RestServer
{
    /// <summary>
    /// Grapevine discovers this class through RestResource. Each public method is bound to a path
    /// by its RestRoute attribute.
    /// </summary>
    [RestResource]
    public class UsuarioResource
    {
        /// <summary>
        /// Returns one active seller, joined with the user's usu_nome, for the usu_id given in the
        /// idUsuario query value. Without that value it returns JSON null.
        /// </summary>
        [RestRoute(HttpMethod = Grapevine.Shared.HttpMethod.GET, PathInfo = "/vendedor")]
        public IHttpContext Vendedor(IHttpContext context)
        {
            context.Response.AppendHeader("Access-Control-Allow-Origin", "*");
            context.Response.AppendHeader("Access-Control-Allow-Methods", "GET, OPTIONS");
            context.Response.AppendHeader("Access-Control-Allow-Headers", "Content-Type, Accept, Authorization");

            // OPTIONS requests stop here with a plain "Ok" before authentication runs, so they
            // never need credentials.
            if (context.Request.HttpMethod == Grapevine.Shared.HttpMethod.OPTIONS)
            {
                context.Response.StatusCode = HttpStatusCode.OK;
                context.Response.SendResponse("Ok");
                return context;
            }

            // When Autenticacao rejects the request, its own error response is returned and no
            // query is run.
            if (!Autenticacao.AutenticaUsuario(context))
            {
                return Autenticacao.RetornaErroAutenticacao(context);
            }

            var idUsuario = context.Request.QueryString.Get("idUsuario");

            if (!string.IsNullOrEmpty(idUsuario))
            {
                var repositorioVendedor = new RepositorioBase<VendedorDTO>(new BancoDados());

                // long.Parse throws FormatException for a value like "abc" and OverflowException
                // beyond long's range. The parsed number is what the SQL text below embeds.
                var idUsuarioBusca = long.Parse(idUsuario);

                var listaUsuario = repositorioVendedor.ComandoSql("select Vendedor.*, Usuario.usu_nome from Vendedor inner join Usuario on (Vendedor.usu_id = Usuario.usu_id) where Vendedor.ven_ativo = 1 and Vendedor.usu_id = " + idUsuarioBusca);

                context.Response.ContentType = ContentType.JSON;
                context.Response.ContentEncoding = Encoding.UTF8;
                // FirstOrDefault yields the first row or null, so an unknown or inactive seller
                // serializes as null.
                context.Response.SendResponse(JsonConvert.SerializeObject(listaUsuario.FirstOrDefault()));

                return context;
            }

            context.Response.ContentType = ContentType.JSON;
            context.Response.ContentEncoding = Encoding.UTF8;
            // When idUsuario is missing or empty, the body is the JSON literal null with the
            // default status.
            context.Response.SendResponse(JsonConvert.SerializeObject(null));

            return context;
        }

        /// <summary>
        /// Lists every active seller with its user name. The rows have the same VendedorDTO shape
        /// as /vendedor but are not filtered by user.
        /// </summary>
        [RestRoute(HttpMethod = Grapevine.Shared.HttpMethod.GET, PathInfo = "/vendedores")]
        public IHttpContext Vendedores(IHttpContext context)
        {
            context.Response.AppendHeader("Access-Control-Allow-Origin", "*");
            context.Response.AppendHeader("Access-Control-Allow-Methods", "GET, OPTIONS");
            context.Response.AppendHeader("Access-Control-Allow-Headers", "Content-Type, Accept, Authorization");

            if (context.Request.HttpMethod == Grapevine.Shared.HttpMethod.OPTIONS)
            {
                context.Response.StatusCode = HttpStatusCode.OK;
                context.Response.SendResponse("Ok");
                return context;
            }

            if (!Autenticacao.AutenticaUsuario(context))
            {
                return Autenticacao.RetornaErroAutenticacao(context);
            }

            var repositorioVendedor = new RepositorioBase<VendedorDTO>(new BancoDados());

            var listaUsuario = repositorioVendedor.ComandoSql("select Vendedor.*, Usuario.usu_nome from Vendedor inner join Usuario on (Vendedor.usu_id = Usuario.usu_id) where Vendedor.ven_ativo = 1;");

            context.Response.ContentType = ContentType.JSON;
            context.Response.ContentEncoding = Encoding.UTF8;
            // An empty result serializes as an empty JSON array.
            context.Response.SendResponse(JsonConvert.SerializeObject(listaUsuario));

            return context;
        }

        /// <summary>
        /// Served at /usuarios. Returns all active users as a JSON array, with usu_senha removed
        /// from each object.
        /// </summary>
        [RestRoute(HttpMethod = Grapevine.Shared.HttpMethod.GET, PathInfo = "/usuarios")]
        public IHttpContext DownloadDados(IHttpContext context)
        {
            context.Response.AppendHeader("Access-Control-Allow-Origin", "*");
            context.Response.AppendHeader("Access-Control-Allow-Methods", "GET, OPTIONS");
            context.Response.AppendHeader("Access-Control-Allow-Headers", "Content-Type, Accept, Authorization");

            if (context.Request.HttpMethod == Grapevine.Shared.HttpMethod.OPTIONS)
            {
                context.Response.StatusCode = HttpStatusCode.OK;
                context.Response.SendResponse("Ok");
                return context;
            }

            if (!Autenticacao.AutenticaUsuario(context))
                return Autenticacao.RetornaErroAutenticacao(context);

            var repositorioUsuario = new RepositorioBase<Usuario>(new BancoDados());

            var usuarios = repositorioUsuario.Consultar<IQueryable<Usuario>>(u => u.usu_ativo == true, null);

            // Converting to a JArray lets the password field be dropped per object without a
            // separate DTO. JObject.Remove simply returns false for an object that lacks
            // usu_senha.
            var usuariosJson = JArray.FromObject(usuarios);
            foreach (var item in usuariosJson.OfType<JObject>())
                item.Remove("usu_senha");

            context.Response.ContentType = ContentType.JSON;
            context.Response.ContentEncoding = Encoding.UTF8;
            // Formatting.None sends the array compact, on a single line.
            context.Response.SendResponse(usuariosJson.ToString(Newtonsoft.Json.Formatting.None));

            return context;
        }

        /// <summary>
        /// Checks the credentials carried in the Authorization header against active users and
        /// requires a linked Vendedor. It then returns the user as a UsuarioDTO, with a device
        /// number taken from a remote registration call.
        /// </summary>
        [RestRoute(HttpMethod = Grapevine.Shared.HttpMethod.GET, PathInfo = "/login")]
        public IHttpContext Login(IHttpContext context)
        {
            context.Response.AppendHeader("Access-Control-Allow-Origin", "*");
            context.Response.AppendHeader("Access-Control-Allow-Methods", "GET, OPTIONS");
            context.Response.AppendHeader("Access-Control-Allow-Headers", "Content-Type, Accept, Authorization");

            if (context.Request.HttpMethod == Grapevine.Shared.HttpMethod.OPTIONS)
            {
                context.Response.StatusCode = HttpStatusCode.OK;
                context.Response.SendResponse("Ok");
                return context;
            }

            // AutenticaUsuario is not called here, because this header is itself the credential
            // and is parsed below.
            var authHeader = context.Request.Headers.Get("Authorization");

            if (string.IsNullOrEmpty(authHeader))
            {
                return Autenticacao.RetornaErroAutenticacao(context);
            }

            // The header is Base64-decoded and reversed, then split on '|'. Part 0 and part 1 are
            // each Base64-decoded again to give the e-mail and the password. A token without '|'
            // makes index [1] throw IndexOutOfRangeException.
            var token = Base64Helper.DecodeFrom64(authHeader);
            token = TextoHelper.ReverseString(token);

            var emailUsuario = Base64Helper.DecodeFrom64(token.Split('|')[0]);
            var senhaUsuario = Base64Helper.DecodeFrom64(token.Split('|')[1]);
            // The password is hashed with CriptografiaHelper.Sha1 before the lookup, so usu_senha
            // must hold the value in that same hashed form.
            senhaUsuario = CriptografiaHelper.Sha1(senhaUsuario);

            var repositorioBase = new RepositorioBase<Usuario>(new BancoDados());

            // All three conditions must hold, so an inactive user with correct credentials still
            // gets the authentication error.
            var usuario = repositorioBase.Buscar(u => u.usu_email == emailUsuario && u.usu_senha == senhaUsuario && u.usu_ativo == true);

            if (usuario == null)
            {
                return Autenticacao.RetornaErroAutenticacao(context);
            }

            var vendedorDados = new RepositorioBase<Vendedor>(new BancoDados());

            var vendedor = vendedorDados.Buscar(v => v.usu_id == usuario.usu_id);

            // A valid user with no Vendedor row gets a 401 with a plain-text message instead of
            // the standard authentication error.
            if (vendedor == null)
            {
                context.Response.ContentType = ContentType.TEXT;
                context.Response.SendResponse(HttpStatusCode.Unauthorized, "Erro de autenticacao. Verifique se seu Usuário está vinculado com um vendedor!");
                return context;
            }

            var usuarioRetorno = new UsuarioDTO();

            // The JSON round trip copies values from Usuario onto UsuarioDTO by matching property
            // name. Only properties that exist in both types carry over.
            usuarioRetorno = JsonConvert.DeserializeObject<UsuarioDTO>(JsonConvert.SerializeObject(usuario));

            // 0 means no device number was obtained. It stays 0 when the remote call fails or does
            // not answer OK.
            usuarioRetorno.numeroDispositivo = 0;

            // Device registration is best effort. Any exception in this block, such as a network
            // error or a non-numeric reply, is swallowed and the login still succeeds.
            try
            {
                var numeroDispositivo = context.Request.QueryString.Get("dispositivo");

                Http http = new Http();
                var uri = Program.ApiMelbeTro + "aplicativosNew/Incluir";

                // The posted object carries the dispositivo query value, which is null when
                // absent, and aplicativo set to 1.
                dynamic dispositivo = new System.Dynamic.ExpandoObject();
                dispositivo.dispositivo = numeroDispositivo;
                dispositivo.aplicativo = 1;
                var resultadoRequisicao = http.Post(uri, dispositivo);

                // adiciona numero do registro
                if (resultadoRequisicao.Item1 == System.Net.HttpStatusCode.OK)
                {
                    // Item2 goes through Convert.ToInt32, so a reply of 42 sets numeroDispositivo
                    // to 42. A non-numeric reply throws into the catch below and leaves the value
                    // at 0.
                    usuarioRetorno.numeroDispositivo = Convert.ToInt32(resultadoRequisicao.Item2);
                }
            }
            catch (Exception)
            {

            }

            context.Response.ContentType = ContentType.JSON;
            context.Response.StatusCode = HttpStatusCode.OK;
            context.Response.ContentEncoding = Encoding.UTF8;
            // This is reached on every successful login, whether or not the device number was
            // filled in.
            context.Response.SendResponse(JsonConvert.SerializeObject(usuarioRetorno));

            return context;
        }

        /// <summary>
        /// Reachability check that needs no authentication. It touches no database and answers 200
        /// with the plain text "OK".
        /// </summary>
        [RestRoute(HttpMethod = Grapevine.Shared.HttpMethod.GET, PathInfo = "/testeConexao")]
        public IHttpContext TesteConexao(IHttpContext context)
        {
            context.Response.AppendHeader("Access-Control-Allow-Origin", "*");
            context.Response.AppendHeader("Access-Control-Allow-Methods", "GET, OPTIONS");
            context.Response.AppendHeader("Access-Control-Allow-Headers", "Content-Type, Accept, Authorization");

            if (context.Request.HttpMethod == Grapevine.Shared.HttpMethod.OPTIONS)
            {
                context.Response.StatusCode = HttpStatusCode.OK;
                context.Response.SendResponse("Ok");
                return context;
            }

            context.Response.ContentType = ContentType.TEXT;
            context.Response.SendResponse(HttpStatusCode.OK, "OK");

            return context;
        }

        /// <summary>
        /// Validates a manager password sent in the request body against loc_senhagerencial of the
        /// local selected by Program.CodigoLocal. No user authentication is required.
        /// </summary>
        [RestRoute(HttpMethod = Grapevine.Shared.HttpMethod.GET, PathInfo = "/senhagerencial")]
        public IHttpContext SenhaGerencial(IHttpContext context)
        {
            context.Response.AppendHeader("Access-Control-Allow-Origin", "*");
            context.Response.AppendHeader("Access-Control-Allow-Methods", "GET, OPTIONS");
            context.Response.AppendHeader("Access-Control-Allow-Headers", "Content-Type, Accept, Authorization");

            if (context.Request.HttpMethod == Grapevine.Shared.HttpMethod.OPTIONS)
            {
                context.Response.StatusCode = HttpStatusCode.OK;
                context.Response.SendResponse("Ok");
                return context;
            }


            var repositorioLocal = new RepositorioBase<LocaisEmpresa>(new BancoDados());
            // With no LocaisEmpresa row for Program.CodigoLocal there is nothing to compare
            // against, so the request is refused with 401.
            var local = repositorioLocal.BuscarPorId(Program.CodigoLocal);

            if (local == null)
            {
                context.Response.ContentType = ContentType.TEXT;
                context.Response.ContentEncoding = Encoding.UTF8;
                // The messages pass through JsonConvert, so the text body includes surrounding
                // quotes, for example "\"Ok\"".
                context.Response.SendResponse(HttpStatusCode.Unauthorized, JsonConvert.SerializeObject("Erro de autenticacao. Senha inválida..."));
                return context;
            }

            var request = context.Request;

            // The route is GET but reads the payload. An empty or missing body is refused the same
            // way as a wrong password.
            if (string.IsNullOrEmpty(request.Payload))
            {
                context.Response.ContentType = ContentType.TEXT;
                context.Response.ContentEncoding = Encoding.UTF8;
                context.Response.SendResponse(HttpStatusCode.Unauthorized, JsonConvert.SerializeObject("Erro de autenticacao. Senha inválida..."));
                return context;
            }

            // The payload is Base64-decoded, reversed, then Base64-decoded again. The result is
            // hashed with Sha1, so loc_senhagerencial must hold that hash for a match.
            var senhaGerencial = Base64Helper.DecodeFrom64(request.Payload);
            senhaGerencial = TextoHelper.ReverseString(senhaGerencial);
            senhaGerencial = Base64Helper.DecodeFrom64(senhaGerencial);

            if (CriptografiaHelper.Sha1(senhaGerencial) == local.loc_senhagerencial)
            {
                context.Response.ContentType = ContentType.TEXT;
                context.Response.ContentEncoding = Encoding.UTF8;
                context.Response.SendResponse(HttpStatusCode.OK, JsonConvert.SerializeObject("Ok"));
                return context;
            }

            context.Response.ContentType = ContentType.TEXT;
            context.Response.ContentEncoding = Encoding.UTF8;
            // Any mismatch ends here with a 401 and a quoted message.
            context.Response.SendResponse(HttpStatusCode.Unauthorized, JsonConvert.SerializeObject("A senha informada é INVÁLIDA! Tente novamente..."));

            return context;
        }

        /// <summary>
        /// Sends back the sales per seller computed by VendedorAppService for a date range and a
        /// seller given in the query string.
        /// </summary>
        [RestRoute(HttpMethod = Grapevine.Shared.HttpMethod.GET, PathInfo = "/vendasporvendedor")]
        public IHttpContext VendasPorVendedor(IHttpContext context)
        {
            context.Response.AppendHeader("Access-Control-Allow-Origin", "*");
            context.Response.AppendHeader("Access-Control-Allow-Methods", "GET, OPTIONS");
            context.Response.AppendHeader("Access-Control-Allow-Headers", "Content-Type, Accept, Authorization");

            if (context.Request.HttpMethod == Grapevine.Shared.HttpMethod.OPTIONS)
            {
                context.Response.StatusCode = HttpStatusCode.OK;
                context.Response.SendResponse("Ok");
                return context;
            }

            if (!Autenticacao.AutenticaUsuario(context))
            {
                return Autenticacao.RetornaErroAutenticacao(context);
            }

            var dataInicial = context.Request.QueryString.Get("dataInicial");
            var dataFinal = context.Request.QueryString.Get("dataFinal");
            var vendedor = context.Request.QueryString.Get("vendedor");

            var vendedorAppService = new AppServices.VendedorAppService();
            // The dates pass through as raw strings, and vendedor is converted with the ToLong
            // extension. The validation and parsing of these values happen in the app service.
            var result = vendedorAppService.ListarVendasPorVendedor(dataInicial, dataFinal, vendedor.ToLong());
            
            context.Response.ContentType = ContentType.JSON;
            context.Response.ContentEncoding = Encoding.UTF8;
            // result is sent as returned by ListarVendasPorVendedor, with no extra serialization
            // here.
            context.Response.SendResponse(result);

            return context;
        }
    }
}
