// Stand-in for the ERP's web API, whose controllers are not in the code. It listens with HttpListener on the
// loopback prefix of App.config and answers Controller/Action by calling the public method <Action> of the
// Application's <Controller>AppService (or of this stand-in's RotasSemAppService.cs), binding the arguments by name from the
// query string, the form, the JSON body or the multipart parts, and answering the result as JSON (a MemoryStream as its
// bytes), in the culture pt-BR of the ERP's host. Login/Login hands out the token that the other routes ask for, and
// Local/GerarTokenLogin (the sign-in service of ApiGestor) one more for the same user; a request with a token gets what
// a logged-in request has: HttpContext.Current with its session (USUARIO, EMPRESA) and ClaimsPrincipal.Current with
// the claim UsuarioID.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Claims;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using MelbeTro.Application;
using MelbeTro.Application.Cobranca;
using MelbeTro.Application.Cobranca.Auth;
using MelbeTro.Application.Cobranca.Bancos;
using MelbeTro.Application.Cobranca.Provedor;
using MelbeTro.Data.Context;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application.Cobranca;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Stubs.Comum;

namespace MelbeTroApi
{
    public class ServidorApi : IDisposable
    {
        /// <summary>
        /// Routes whose AppService or method is named otherwise than Controller/Action: "Classe.Metodo" (with "(Tipo)", the
        /// overload with a parameter of that type), then
        /// "parametro=nomeNaRequisicao" for arguments sent under another name, or "parametro:valor" for a value the request leaves out.
        /// </summary>
        private static readonly Dictionary<string, string[]> Rotas = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "empresa/listarempresausuario", new[] { "Empresa.ListarEmpresasLocalUsuario" } },
            { "estoque/listar", new[] { "Estoque.ListarEstoques", "produtoId=produtoCodigo" } },
            { "estoque/verificagradeprodutoapi", new[] { "Estoque.VerificaGradeProdutoApi", "codigoProduto=produtoCodigo", "codigoEan=produtoCodigoEan" } },
            { "cidade/listarcidadecep", new[] { "Cidade.buscaCidadeCep" } },
            { "pdv/buscar", new[] { "Pdv.Buscar", "id=idPdv" } },
            { "usuario/verificaracessolocalhorariopdv", new[] { "Usuario.VerificarAcessoHorario", "codigoUsuario=idUsuarioLogado" } },
            { "notafiscal/getnotafiscal", new[] { "NotaFiscal.GetNotaFiscal", "notaId=ntf_id" } },
            { "notafiscal/nfexmlpdv", new[] { "NotaFiscal.NfeRetornaXmlPDV" } },
            { "notafiscal/editarnotacontingencia", new[] { "NotaFiscal.EditarNFContingencia" } },
            { "nfe/incluirxmlbasedados", new[] { "Nfe.SalvarXmlNfe" } },
            { "seriefiscal/retornaseriefiscal", new[] { "SerieFiscal.RetornaSerieFiscal", "codigoSerieFiscal=idSerieFiscal" } },
            { "cliente/limitecreditodisponivel", new[] { "Cliente.LimiteCreditoDisponivel", "pes_id=codigoPessoa" } },
            { "parcela/listarparcelaspessoaematrazo", new[] { "Parcela.ListarParcelasPessoaEmAtrazo", "pessoaId=codigoPessoa" } },
            { "parcela/buscarparcelaporcodigobarras", new[] { "Parcela.BuscarParcelaPorCodigoBarras", "contaPagarReceber:1" } },
            { "contacorrente/retornasaldopdv", new[] { "ContaCorrente.RetornaSaldoPdv", "contaCorrenteId=contaCorrente" } },
            { "contapagarreceber/downloaddados", new[] { "ContasPagarReceber.DownloadDados" } },
            { "locaisempresa/downloaddados", new[] { "Local.DownloadDados" } },
            { "subgrupoproduto/downloaddados", new[] { "SubGrupo.DownloadDados" } },
            { "clienteendereco/downloaddados", new[] { "PessoaEndereco.DownloadDados" } },
            { "clientetelefone/downloaddados", new[] { "PessoaTelefone.DownloadDados" } },
            { "servicoslc116/downloaddados", new[] { "ServicoLc116.DownloadDados" } },
            { "ibpt/download", new[] { "IBPT.ListarDadosTabela" } },
            { "nfe/enviaremailnfe", new[] { "Nfe.EnviarNFeNFCePorEmail" } },
            { "nfe/cancelarnfce", new[] { "Nfe.CancelarNfce", "justificativaCancelamento=justificativa" } },
            { "nfe/cancelar", new[] { "Nfe.Cancelar", "chaveNFe=chave", "justificativaCancelamento=justificativa" } },
            { "relatorio/retornarelatorio", new[] { "Relatorio.BuscarPorId" } },
            { "relatorio/retornadadosrelatorio", new[] { "Relatorio.RetornaDadosRelatorio", "codigoEnumCampoPersonalizado:", "filtros=filtros" } },
            { "helpdesk/abrirchamado", new[] { "HelpDesk.AbrirChamado", "sistemaHelpDesk:1" } },
            { "bandeiracartaoempresa/incluirbypdv", new[] { "BandeiraCartaoEmpresa.Incluir(BandeiraCartaoEmpDTO)" } },
            { "contaspagarreceber/downloaddados", new[] { "ContasPagarReceber.DownloadDados", "codigoLocal:0" } },
        };

        /// <summary>Routes the PDV calls without its token.</summary>
        private static readonly HashSet<string> RotasSemToken = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "login/login", "usuario/verificaracessolocalhorariopdv", "plano/planolocalusuariopdv",
            "cheque/incluir", "cidade/listarcidadecep", "cidade/retornadadoscidade", "relatorio/retornarelatorio",
            "contaspagarreceber/downloaddados", "relatoriojasper/buscarrelatorio", "download/downloadimagemprodutos",
            "empresa/incluir", "usuario/retornausuarioativarempresa", "empresa/ativarnovaempresa",
        };

        /// <summary>Routes whose one answer the PDV reads as the first item of a list.</summary>
        private static readonly HashSet<string> RotasEmLista = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "nfe/emitirnfce", "nfe/emitirnfepdv", "nfe/statusservico",
        };

        /// <summary>Arguments the logged-in session supplies when the request leaves them out.</summary>
        private static readonly string[] NomesEmpresa = { "codigoEmpresa", "empresaId", "emp_id", "idEmpresa", "empresaCodigo" };
        private static readonly string[] NomesLocal = { "codigoLocal", "localId", "loc_id", "idLocal" };
        private static readonly string[] NomesUsuario = { "codigoUsuario", "idUsuario", "usuarioId", "usu_id", "idUsuarioLogado" };

        private static readonly JsonSerializerSettings Configuracao = new JsonSerializerSettings
        {
            ContractResolver = new ResolvedorContrato(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        /// <summary>As the web API's JSON formatter: a member that can't be read (a null for a bool) keeps its default.</summary>
        private static readonly JsonSerializer Leitor = JsonSerializer.Create(new JsonSerializerSettings
        {
            Error = (s, e) => e.ErrorContext.Handled = e.CurrentObject != null && e.ErrorContext.Member != null,
        });

        private readonly ServidorHttp _http;
        private readonly string _caminhoBase;
        private readonly TimeSpan _validadeToken;
        private readonly ConcurrentDictionary<string, SessaoApi> _sessoes = new ConcurrentDictionary<string, SessaoApi>();
        private readonly Assembly _aplicacao = typeof(EntidadeDownloadAppService).Assembly;

        public ServidorApi(string prefixo, TimeSpan validadeToken)
        {
            _http = new ServidorHttp(prefixo, "application/json; charset=utf-8", Atender, Falha);
            _caminhoBase = new Uri(prefixo.Replace("*", "localhost").Replace("+", "localhost")).AbsolutePath;
            _validadeToken = validadeToken;

            // Mono's System.Web, once touched, hands ConfigurationManager to its web configuration, which has no
            // site here: the exe's own App.config is put back, so that the AppServices go on reading it.
            var sistemaConfiguracao = typeof(System.Configuration.ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
            var original = sistemaConfiguracao?.GetValue(null);
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
            HttpContext.Current = null;
            if (original != null)
                sistemaConfiguracao.SetValue(null, original);
        }

        public void Iniciar()
        {
            _http.Iniciar();
        }

        public void Dispose()
        {
            _http.Dispose();
        }

        private int Atender(HttpListenerRequest pedido, out byte[] corpo, ref string tipoConteudo)
        {
            int status = 200;
            object resposta;
            var cultura = Thread.CurrentThread.CurrentCulture;
            var culturaInterface = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("pt-BR");
                // The HTTP verb is never looked at, so any method reaches the action. ASP.NET Web
                // API selects an action only for the verbs it allows and answers 405 otherwise.
                var caminho = Uri.UnescapeDataString(pedido.Url.AbsolutePath);
                caminho = (caminho.StartsWith(_caminhoBase, StringComparison.OrdinalIgnoreCase) ? caminho.Substring(_caminhoBase.Length) : caminho).Replace(" ", "").Trim('/');
                var partes = caminho.Split('/');
                var rota = partes.Length < 2 ? caminho : partes[partes.Length - 2] + "/" + partes[partes.Length - 1];
                var requisicao = new RequisicaoApi(pedido);

                SessaoApi sessao = null;
                var autorizacao = pedido.Headers["Authorization"];
                if (autorizacao != null && autorizacao.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                    _sessoes.TryGetValue(autorizacao.Substring(7).Trim(), out sessao);
                if (sessao != null && sessao.ExpiraEm < DateTime.Now)
                {
                    _sessoes.TryRemove(sessao.Token, out sessao);
                    sessao = null;
                }

                if (string.Equals(rota, "login/login", StringComparison.OrdinalIgnoreCase))
                {
                    resposta = Login(requisicao, out status);
                }
                else if (sessao != null && string.Equals(rota, "local/gerartokenlogin", StringComparison.OrdinalIgnoreCase))
                {
                    var novaSessao = new SessaoApi(Guid.NewGuid().ToString("N"), sessao.Usuario, DateTime.Now.Add(_validadeToken));
                    novaSessao.LembrarEscolhas(requisicao);
                    _sessoes[novaSessao.Token] = novaSessao;
                    resposta = JsonConvert.SerializeObject(novaSessao.Token);
                }
                else if (string.Equals(rota, "integrapagto/estornarpagamentovero", StringComparison.OrdinalIgnoreCase))
                {
                    status = 400;
                    resposta = "Estorno recusado pela adquirente.";
                }
                else if (sessao == null && !RotasSemToken.Contains(rota))
                {
                    status = 401;
                    resposta = "Token ausente, inválido ou expirado.";
                }
                else
                {
                    if (sessao != null)
                        sessao.LembrarEscolhas(requisicao);
                    PrepararContexto(pedido, sessao);
                    resposta = Executar(rota, requisicao, sessao, out status);
                }
                corpo = resposta as byte[] ?? Encoding.UTF8.GetBytes((string)resposta ?? "");
                if (resposta is byte[])
                    tipoConteudo = "application/octet-stream";
                return status;
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = cultura;
                Thread.CurrentThread.CurrentUICulture = culturaInterface;
                HttpContext.Current = null;
                Thread.CurrentPrincipal = null;
            }
        }

        private static string Falha(Exception ex)
        {
            while (ex is TargetInvocationException && ex.InnerException != null)
                ex = ex.InnerException;
            var resposta = ex.Message;
            var validacao = ex as System.Data.Entity.Validation.DbEntityValidationException;
            if (validacao != null)
                resposta += " " + string.Join("; ", validacao.EntityValidationErrors.SelectMany(e => e.ValidationErrors.Select(v => e.Entry.Entity.GetType().Name + "." + v.PropertyName + ": " + v.ErrorMessage)));
            Console.Error.WriteLine(DateTime.Now + " " + resposta + Environment.NewLine + ex);
            return resposta;
        }

        /// <summary>
        /// Login/Login: form fields email and senha checked by UsuarioAppService.EfetuarLogin. Answers the token with
        /// the user's name, e-mail, code and expiry; a wrong e-mail or password gets 401.
        /// </summary>
        private string Login(RequisicaoApi requisicao, out int status)
        {
            var email = (string)(requisicao.Valor("email") as JToken);
            var senha = (string)(requisicao.Valor("senha") as JToken);
            var tipo = _aplicacao.GetType("MelbeTro.Application.UsuarioAppService", true);
            var usuario = string.IsNullOrEmpty(email) || senha == null ? null
                : (Usuario)tipo.GetMethod("EfetuarLogin").Invoke(Criar(tipo), new object[] { email, senha });
            if (usuario == null || !usuario.usu_ativo)
            {
                status = 401;
                return JsonConvert.SerializeObject(new { autenticado = false, mensagem = "E-mail ou senha inválidos." });
            }

            var sessao = new SessaoApi(Guid.NewGuid().ToString("N"), usuario, DateTime.Now.Add(_validadeToken));
            _sessoes[sessao.Token] = sessao;
            status = 200;
            return JsonConvert.SerializeObject(new
            {
                token = sessao.Token,
                nome = usuario.usu_nome,
                email = usuario.usu_email?.Endereco,
                autenticado = true,
                codigo = usuario.usu_id,
                expiraEm = sessao.ExpiraEm
            });
        }

        private static void PrepararContexto(HttpListenerRequest pedido, SessaoApi sessao)
        {
            var url = pedido.Url;
            var contextoWeb = new HttpContext(new HttpRequest("", url.GetLeftPart(UriPartial.Path), url.Query.TrimStart('?')), new HttpResponse(new StringWriter()));
            HttpContext.Current = contextoWeb;
            if (sessao == null)
                return;

            SessionStateUtility.AddHttpSessionStateToContext(contextoWeb, new HttpSessionStateContainer(sessao.Token, sessao.Itens,
                new HttpStaticObjectsCollection(), 20, false, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            var identidade = new ClaimsIdentity(new[]
            {
                new Claim(ClaimTypes.Name, sessao.Usuario.usu_email?.Endereco ?? ""),
                new Claim("UsuarioID", sessao.Usuario.usu_id.ToString()),
            }, "Bearer");
            Thread.CurrentPrincipal = new ClaimsPrincipal(identidade);
        }

        private object Executar(string rota, RequisicaoApi requisicao, SessaoApi sessao, out int status)
        {
            string[] definicao;
            string nomeClasse, nomeMetodo;
            if (Rotas.TryGetValue(rota, out definicao))
            {
                nomeClasse = definicao[0].Split('.')[0];
                nomeMetodo = definicao[0].Split('.')[1].Split('(')[0];
            }
            else
            {
                definicao = new string[1];
                nomeClasse = rota.Split('/')[0];
                nomeMetodo = rota.Split('/')[1];
            }

            var tipo = _aplicacao.GetTypes().Concat(typeof(ServidorApi).Assembly.GetTypes()).FirstOrDefault(t => t.IsClass && !t.IsAbstract && t.IsPublic
                && string.Equals(t.Name, nomeClasse + "AppService", StringComparison.OrdinalIgnoreCase)
                && t.GetMethods().Any(m => string.Equals(m.Name, nomeMetodo, StringComparison.OrdinalIgnoreCase)));
            if (tipo == null)
            {
                status = 404;
                // An unknown route gets 404 with a plain-text message here; ASP.NET Web API
                // answers 404 with a JSON object whose Message says no resource matched the URI.
                return "Rota não encontrada: " + rota;
            }

            var apelidos = definicao.Skip(1).Where(d => d.Contains("=")).ToDictionary(d => d.Split('=')[0], d => d.Split('=')[1], StringComparer.OrdinalIgnoreCase);
            var fixos = definicao.Skip(1).Where(d => d.Contains(":")).ToDictionary(d => d.Split(':')[0], d => (object)d.Split(':')[1], StringComparer.OrdinalIgnoreCase);

            MethodInfo escolhido = null;
            object[] argumentos = null;
            double melhor = -1;
            var tipoParametro = definicao[0]?.Split('(').Skip(1).FirstOrDefault()?.TrimEnd(')');
            foreach (var metodo in tipo.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                                       .Where(m => string.Equals(m.Name, nomeMetodo, StringComparison.OrdinalIgnoreCase)
                                                   && (tipoParametro == null || m.GetParameters().Any(p => p.ParameterType.Name == tipoParametro))))
            {
                double pontos;
                var args = Vincular(metodo, requisicao, sessao, apelidos, fixos, out pontos);
                if (args != null && pontos > melhor)
                {
                    escolhido = metodo;
                    argumentos = args;
                    melhor = pontos;
                }
            }

            if (escolhido == null)
            {
                status = 400;
                // When no overload can be bound, this stub answers 400. ASP.NET Web API finds no
                // matching action when a required simple parameter is absent from the URI, and
                // answers 404.
                return "Parâmetros inválidos para " + rota;
            }

            var resultado = escolhido.Invoke(Criar(tipo), argumentos);
            if (resultado is System.Threading.Tasks.Task tarefa)
            {
                // An async action answers with what its Task yields, as Web API awaits it.
                tarefa.GetAwaiter().GetResult();
                var propriedadeResultado = tarefa.GetType().GetProperty("Result");
                resultado = propriedadeResultado == null || propriedadeResultado.PropertyType.Name == "VoidTaskResult" ? null : propriedadeResultado.GetValue(tarefa);
            }
            if (RotasEmLista.Contains(rota))
                resultado = new[] { resultado };

            if (string.Equals(rota, "usuario/verificaracessolocalhorariopdv", StringComparison.OrdinalIgnoreCase) && Equals(resultado, false))
            {
                status = 401;
                return "Fora do horário autorizado.";
            }

            status = 200;
            if (resultado is MemoryStream)
                return ((MemoryStream)resultado).ToArray();
            // A void action answers 200 with an empty body here; ASP.NET Web API answers 204 No
            // Content.
            return escolhido.ReturnType == typeof(void) ? "" : JsonConvert.SerializeObject(resultado, Configuracao);
        }

        /// <summary>The banks' PIX strategies, as the web host's DI hands them to PixAppService (one token cache).</summary>
        private static readonly IBancoEmissorFactory BancosEmissoresPix = new BancoEmissorFactory(new IServicoPixStrategy[]
        {
            new BanrisulPixService(new OAuth2Service(new OAuthTokenCache()), new BacenPixProvider())
        });

        /// <summary>The AppService with its constructor's defaults (its own MelbeTroContext) and the PIX banks' factory.</summary>
        private static object Criar(Type tipo)
        {
            return Activator.CreateInstance(tipo, BindingFlags.Public | BindingFlags.Instance | BindingFlags.OptionalParamBinding,
                null, tipo.GetConstructors().OrderBy(c => c.GetParameters().Length).First().GetParameters()
                    .Select(p => p.ParameterType == typeof(IBancoEmissorFactory) ? BancosEmissoresPix : Type.Missing).ToArray(), null);
        }

        /// <summary>
        /// The arguments of the method from the request (by name, or the whole body for one object argument, or the
        /// uploaded file for a byte[]), the session (company, store, user) and the defaults; null when one is
        /// missing. The points count the arguments taken from the request, so the overload that uses most of it wins.
        /// </summary>
        private static object[] Vincular(MethodInfo metodo, RequisicaoApi requisicao, SessaoApi sessao, Dictionary<string, string> apelidos,
            Dictionary<string, object> fixos, out double pontos)
        {
            pontos = 0;
            var parametros = metodo.GetParameters();
            var argumentos = new object[parametros.Length];
            bool corpoUsado = false;
            for (int i = 0; i < parametros.Length; i++)
            {
                var p = parametros[i];
                string nome;
                object valor;
                if (fixos.TryGetValue(p.Name, out valor) && requisicao.Valor(p.Name) == null)
                {
                    argumentos[i] = Converter(JToken.FromObject(valor), p.ParameterType);
                    continue;
                }

                // As the web API's [FromBody] dynamic: an object argument takes the whole body, unless the route names its field.
                valor = p.ParameterType == typeof(object) && !apelidos.ContainsKey(p.Name) && requisicao.Corpo is JContainer && !corpoUsado ? null
                    : requisicao.Valor(apelidos.TryGetValue(p.Name, out nome) ? nome : p.Name);
                if (valor != null)
                {
                    argumentos[i] = valor is byte[] && p.ParameterType == typeof(byte[]) ? valor : Converter(valor as JToken ?? JToken.FromObject(valor), p.ParameterType);
                    pontos++;
                }
                else if (p.ParameterType == typeof(byte[]) && requisicao.Arquivo != null)
                {
                    argumentos[i] = requisicao.Arquivo;
                    pontos++;
                }
                else if ((argumentos[i] = DaSessao(p.Name, p.ParameterType, sessao, requisicao)) != null)
                    pontos += 0.1;
                else if (!corpoUsado && requisicao.Corpo is JContainer && !Simples(p.ParameterType)
                         && (p.ParameterType == typeof(object) || requisicao.Corpo is JArray == typeof(System.Collections.IEnumerable).IsAssignableFrom(p.ParameterType)))
                {
                    // The whole body, with the company, store and user of the session where its type has them and it leaves them out;
                    // of two overloads, the one whose type has more of the body's fields wins.
                    var corpo = requisicao.Corpo.DeepClone();
                    var membros = p.ParameterType.GetProperties().Select(m => m.Name).ToList();
                    foreach (var membro in membros.Where(m => corpo is JObject && corpo[m] == null))
                    {
                        var daSessao = DaSessao(membro, typeof(long?), sessao, requisicao);
                        if (daSessao != null)
                            corpo[membro] = JToken.FromObject(daSessao);
                    }
                    argumentos[i] = Converter(corpo, p.ParameterType);
                    corpoUsado = true;
                    var campos = (requisicao.Corpo as JObject)?.Properties().Select(c => c.Name).ToList() ?? new List<string>();
                    pontos += p.ParameterType == typeof(object) ? 1 : 1.5 + 0.25 * campos.Count(membros.Contains) / Math.Max(1, campos.Count);
                }
                else if (p.IsOptional)
                    argumentos[i] = p.DefaultValue is DBNull ? null : p.DefaultValue;
                else
                    return null;
            }
            return argumentos;
        }

        /// <summary>
        /// The company, store or user of the session for an argument so named; without a token, the company of the person the
        /// request asks about (codigoPessoa). Null when none.
        /// </summary>
        private static object DaSessao(string nome, Type tipo, SessaoApi sessao, RequisicaoApi requisicao)
        {
            long codigoPessoa;
            var pessoa = requisicao.Valor("codigoPessoa") as JToken;
            if (NomesEmpresa.Contains(nome, StringComparer.OrdinalIgnoreCase) && sessao == null && pessoa != null && long.TryParse((string)pessoa, out codigoPessoa))
                return new MelbeTroContext().Set<Pessoa>().Where(x => x.pes_id == codigoPessoa).Select(x => (int?)x.emp_id).FirstOrDefault() is int empresa ? Converter(empresa, tipo) : null;
            if (sessao != null && NomesEmpresa.Contains(nome, StringComparer.OrdinalIgnoreCase) && sessao.CodigoEmpresa.HasValue)
                return Converter(sessao.CodigoEmpresa.Value, tipo);
            if (sessao != null && NomesLocal.Contains(nome, StringComparer.OrdinalIgnoreCase) && sessao.CodigoLocal.HasValue)
                return Converter(sessao.CodigoLocal.Value, tipo);
            if (sessao != null && NomesUsuario.Contains(nome, StringComparer.OrdinalIgnoreCase))
                return Converter(sessao.Usuario.usu_id, tipo);
            return null;
        }

        private static bool Simples(Type tipo)
        {
            tipo = Nullable.GetUnderlyingType(tipo) ?? tipo;
            return tipo.IsPrimitive || tipo.IsEnum || tipo == typeof(string) || tipo == typeof(decimal) || tipo == typeof(DateTime) || tipo == typeof(Guid) || tipo == typeof(byte[]);
        }

        private static object Converter(object valor, Type tipo)
        {
            var token = valor as JToken ?? JToken.FromObject(valor);
            if (tipo == typeof(object))
                return token;
            if (tipo == typeof(string))
                return token.Type == JTokenType.String || token is JValue ? (string)token : token.ToString(Formatting.None);
            if (token.Type == JTokenType.String && (string)token == "" && (!tipo.IsValueType || Nullable.GetUnderlyingType(tipo) != null))
                return null;
            return token.ToObject(tipo, Leitor);
        }

        /// <summary>
        /// Skips the virtual navigation properties of the entities loaded from the database (lazy loading would walk the
        /// whole database), keeping the collections an entity made by the AppService carries, and writes the names in
        /// camel case, as the PDV reads them.
        /// </summary>
        private class ResolvedorContrato : DefaultContractResolver
        {
            public ResolvedorContrato()
            {
                NamingStrategy = new CamelCaseNamingStrategy { ProcessDictionaryKeys = false };
            }

            protected override JsonProperty CreateProperty(MemberInfo membro, MemberSerialization serializacao)
            {
                var propriedade = base.CreateProperty(membro, serializacao);
                var leitor = (membro as PropertyInfo)?.GetGetMethod();
                if (membro.Name == "_entityWrapper")
                    propriedade.ShouldSerialize = _ => false;
                else if (leitor != null && leitor.IsVirtual && !leitor.IsFinal && !Simples(((PropertyInfo)membro).PropertyType))
                {
                    var colecao = typeof(System.Collections.IEnumerable).IsAssignableFrom(((PropertyInfo)membro).PropertyType);
                    propriedade.ShouldSerialize = o => colecao && o.GetType().Namespace != "System.Data.Entity.DynamicProxies";
                }
                return propriedade;
            }
        }
    }

    /// <summary>What a logged-in request carries: the user, the company and store last chosen, and the session items.</summary>
    public class SessaoApi
    {
        public string Token { get; private set; }
        public Usuario Usuario { get; private set; }
        public DateTime ExpiraEm { get; private set; }
        public int? CodigoEmpresa { get; private set; }
        public long? CodigoLocal { get; private set; }
        public SessionStateItemCollection Itens { get; private set; }

        public SessaoApi(string token, Usuario usuario, DateTime expiraEm)
        {
            Token = token;
            Usuario = usuario;
            ExpiraEm = expiraEm;
            Itens = new SessionStateItemCollection();
            Itens["USUARIO"] = usuario;

            var local = new MelbeTroContext().Set<Local>().Where(l => l.Usuarios.Any(u => u.usu_id == usuario.usu_id) && l.loc_ativo)
                                             .OrderBy(l => l.loc_id).FirstOrDefault();
            if (local != null)
                Escolher(local.emp_id, local.loc_id);
        }

        /// <summary>The company and store the PDV sends (codigoEmpresa, codigoLocal) stay for its later requests.</summary>
        public void LembrarEscolhas(RequisicaoApi requisicao)
        {
            var empresa = requisicao.Valor("codigoEmpresa") as JToken;
            var local = requisicao.Valor("codigoLocal") as JToken;
            int codigoEmpresa;
            long codigoLocal;
            if (local != null && long.TryParse((string)local, out codigoLocal) && codigoLocal != CodigoLocal)
            {
                var escolhido = new MelbeTroContext().Set<Local>().FirstOrDefault(l => l.loc_id == codigoLocal);
                if (escolhido != null)
                    Escolher(escolhido.emp_id, escolhido.loc_id);
            }
            else if (empresa != null && int.TryParse((string)empresa, out codigoEmpresa) && codigoEmpresa != CodigoEmpresa)
                Escolher(codigoEmpresa, null);
        }

        private void Escolher(int codigoEmpresa, long? codigoLocal)
        {
            CodigoEmpresa = codigoEmpresa;
            CodigoLocal = codigoLocal;
            Itens["EMPRESA"] = new MelbeTroContext().Set<Empresa>().FirstOrDefault(e => e.emp_id == codigoEmpresa);
        }
    }

    /// <summary>
    /// The values of a request: query string (an empty value is null, as the web API hands it), form fields, the JSON body
    /// (and its top-level fields), multipart parts.
    /// </summary>
    public class RequisicaoApi
    {
        private readonly Dictionary<string, object> _valores = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public JToken Corpo { get; private set; }
        public byte[] Arquivo { get; private set; }

        public RequisicaoApi(HttpListenerRequest pedido)
        {
            Adicionar(pedido.QueryString);
            if (!pedido.HasEntityBody)
                return;

            byte[] corpo;
            using (var memoria = new MemoryStream())
            {
                pedido.InputStream.CopyTo(memoria);
                corpo = memoria.ToArray();
            }
            var tipo = pedido.ContentType ?? "";
            if (tipo.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
                LerFormulario(Encoding.UTF8.GetString(corpo));
            else if (tipo.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
                LerMultipart(corpo, tipo.Substring(tipo.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase) + 9).Trim('"'));
            else
            {
                var texto = Encoding.UTF8.GetString(corpo).Trim();
                try
                {
                    Corpo = JToken.Parse(texto);
                }
                catch (JsonReaderException)
                {
                    Corpo = new JValue(texto);
                }
                if (Corpo is JObject)
                    foreach (var campo in (JObject)Corpo)
                        if (!_valores.ContainsKey(campo.Key))
                            _valores[campo.Key] = campo.Value;
            }
        }

        public object Valor(string nome)
        {
            object valor;
            return _valores.TryGetValue(nome, out valor) ? valor : null;
        }

        /// <summary>
        /// The fields of a form body (name=value pairs joined by '&amp;'); read by hand, since Mono's HttpUtility, once
        /// called, hands ConfigurationManager to its web configuration and the AppServices' settings go missing.
        /// </summary>
        private void LerFormulario(string corpo)
        {
            foreach (var par in corpo.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var partes = par.Split(new[] { '=' }, 2);
                var nome = Uri.UnescapeDataString(partes[0].Replace('+', ' '));
                if (nome != "")
                    _valores[nome] = new JValue(partes.Length > 1 ? Uri.UnescapeDataString(partes[1].Replace('+', ' ')) : "");
            }
        }

        private void Adicionar(NameValueCollection colecao)
        {
            foreach (string chave in colecao.AllKeys.Where(k => !string.IsNullOrEmpty(k)))
                _valores[chave] = colecao[chave] == "" ? JValue.CreateNull() : new JValue(colecao[chave]);
        }

        private void LerMultipart(byte[] corpo, string fronteira)
        {
            var texto = Encoding.GetEncoding("ISO-8859-1").GetString(corpo);
            foreach (var parte in texto.Split(new[] { "--" + fronteira }, StringSplitOptions.None))
            {
                var fimCabecalho = parte.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (fimCabecalho < 0)
                    continue;
                var cabecalho = parte.Substring(0, fimCabecalho);
                var conteudo = Encoding.GetEncoding("ISO-8859-1").GetBytes(parte.Substring(fimCabecalho + 4, parte.Length - fimCabecalho - 4 - (parte.EndsWith("\r\n") ? 2 : 0)));
                var nome = System.Text.RegularExpressions.Regex.Match(cabecalho, "name=\"?([^\";\r\n]+)").Groups[1].Value;
                if (cabecalho.IndexOf("filename=", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    Arquivo = Arquivo ?? conteudo;
                    _valores[nome] = conteudo;
                }
                else
                    _valores[nome] = new JValue(Encoding.UTF8.GetString(conteudo));
            }
        }
    }
}
