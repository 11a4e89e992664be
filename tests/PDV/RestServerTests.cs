/*
 * Runs the PDV's REST routes end to end. The constructor seeds the local database with a user, a
 * seller, a customer, a priced product and two payment forms, then starts a Grapevine server on a
 * free loopback port and points an HttpClient at it. Each request goes through Enviar and carries
 * the header that Autorizacao builds. Tests that set static Program fields (the ERP address, the
 * connection flag, login data) reset them in finally blocks, because those fields are shared with
 * every other test in the collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Helpers;
using MelbeTro.PDV.Desktop;
using MelbeTro.PDV.Desktop.AppServices;
using MelbeTro.PDV.Desktop.RestServer;
using Newtonsoft.Json.Linq;
using Xunit;
using MelbeTro.Tests.DataLocal;

namespace MelbeTro.Tests.PDV
{
    /// <summary>
    /// As rotas REST do PDV pelo servidor que o Program sobe (Grapevine), sobre um banco local com poucas linhas.
    /// </summary>
    [Collection("BancoDadosLocal")]
    public class RestServerTests : BancoDadosLocalTemporario
    {
        /// <summary>
        /// One server per test instance, because xUnit builds a new instance of the class for each
        /// test. Dispose stops it.
        /// </summary>
        private readonly Grapevine.Server.RestServer _servidor;
        private readonly HttpClient _http = new HttpClient();

        public RestServerTests()
        {
            var bd = new BancoDados();
            // The password is stored only as a SHA1 hash of the plain text. The headers built from
            // that same plain text are accepted, and a different password gets 401.
            new RepositorioBase<Usuario>(bd).Incluir(new Usuario { usu_id = 7, usu_nome = "MARIA", usu_email = "maria@loja.com", usu_senha = CriptografiaHelper.Sha1("segredo"), usu_ativo = true });
            // This seller row tied to usu_id 7 is what user 7 has and user 8 (added in
            // PreVendaGravadaDepoisDaCondicionalQueFalha) lacks. That test's condicional fails
            // with 500.
            new RepositorioBase<Vendedor>(bd).Incluir(new Vendedor { ven_id = 3, usu_id = 7, ven_nome = "MARIA", ven_ativo = true });
            new RepositorioBase<Cliente>(bd).Incluir(new Cliente { pes_nome = "ANA SOUZA", pef_cpf = "52998224725", pes_fisicajuridica = 1 });
            new RepositorioBase<Produto>(bd).Incluir(new Produto { pro_id = 10, pro_codigo = 10, pro_descricao = "CAMISETA", pro_ean = "7890000000017", pro_ativo = true });
            new RepositorioBase<ListaPreco>(bd).Incluir(new ListaPreco { ltp_id = 1, ltp_nome = "VAREJO", ltp_principal = true });
            // The product's price lives only in the principal price list. The produtos route later
            // reports 59.90 as valorvenda, so it takes the price from this list item.
            new RepositorioBase<ListaPrecoItem>(bd).Incluir(new ListaPrecoItem { lpi_id = 1, ltp_id = 1, pro_id = 10, lpi_valorvenda = 59.90m });
            new RepositorioBase<FormaPagamento>(bd).Incluir(new FormaPagamento { fpg_id = 1, fpg_descricao = "DINHEIRO", fpg_ativo = true, fpg_tipopagamento = 1 });
            // The second form has tipopagamento 5. Asking formapagamento with
            // clienteinformado=false returns only the cash form, so without a customer this one is
            // left out.
            new RepositorioBase<FormaPagamento>(bd).Incluir(new FormaPagamento { fpg_id = 5, fpg_descricao = "CREDIARIO", fpg_ativo = true, fpg_tipopagamento = 5 });

            var porta = PortaLivre();
            // Referencing UsuarioResource makes sure the assembly that holds the resource classes
            // is loaded before Start, which is when the server collects its routes.
            GC.KeepAlive(typeof(UsuarioResource));
            // Grapevine takes the port as a string.
            _servidor = new Grapevine.Server.RestServer { Host = "localhost", Port = porta.ToString() };
            _servidor.Start();
            _http.BaseAddress = new Uri("http://localhost:" + porta + "/");
        }

        /// <summary>
        /// The server is stopped and the client disposed before the base class removes the
        /// temporary database.
        /// </summary>
        public override void Dispose()
        {
            _servidor.Stop();
            _http.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Binding to port 0 lets the operating system pick an unused loopback port. The listener
        /// is stopped right away, so the number comes back free. It is also used to build an API
        /// address where nothing answers.
        /// </summary>
        internal static int PortaLivre()
        {
            var ouvinte = new TcpListener(IPAddress.Loopback, 0);
            ouvinte.Start();
            var porta = ((IPEndPoint)ouvinte.LocalEndpoint).Port;
            ouvinte.Stop();
            return porta;
        }

        /// <summary>O cabeçalho que o aplicativo de pré-venda manda: base64 do inverso de "base64(email)|base64(senha)".</summary>
        private static string Autorizacao(string email, string senha)
        {
            // Each part is UTF-8 text encoded as base64, so the '|' separator cannot appear inside
            // an encoded part.
            Func<string, string> b64 = s => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
            var token = b64(email) + "|" + b64(senha);
            var letras = token.ToCharArray();
            // The whole token string is reversed character by character before the final encoding,
            // so the result is not plain base64 of the credentials.
            Array.Reverse(letras);
            return b64(new string(letras));
        }

        /// <summary>
        /// Sends synchronously by blocking on Result. A null autorizacao sends no Authorization
        /// header at all, and a null corpo sends no content.
        /// </summary>
        private HttpResponseMessage Enviar(HttpMethod metodo, string rota, string autorizacao, string corpo = null)
        {
            var requisicao = new HttpRequestMessage(metodo, rota);
            // TryAddWithoutValidation adds the value as given. This token is not a scheme followed
            // by parameters, so the typed header parser would not accept it.
            if (autorizacao != null)
                requisicao.Headers.TryAddWithoutValidation("Authorization", autorizacao);
            if (corpo != null)
                requisicao.Content = new StringContent(corpo, Encoding.UTF8, "application/json");
            return _http.SendAsync(requisicao).Result;
        }

        [Fact]
        public void LoginDepoisClientesProdutosFormasDePagamentoEPreVenda()
        {
            var auth = Autorizacao("maria@loja.com", "segredo");

            var login = Enviar(HttpMethod.Get, "login", auth);
            Assert.Equal(HttpStatusCode.OK, login.StatusCode);
            // The login route answers with the user record, and usu_id identifies the seeded user.
            Assert.Equal(7, (long)JObject.Parse(login.Content.ReadAsStringAsync().Result)["usu_id"]);

            // The customer search is paged. Its filter matches part of the seeded customer's name.
            var clientes = JArray.Parse(Enviar(HttpMethod.Get, "clientes?filtro=ANA&nroRegistros=10&pagina=1", auth).Content.ReadAsStringAsync().Result);
            Assert.Equal("ANA SOUZA", (string)Assert.Single(clientes)["pes_nome"]);

            var produtos = JArray.Parse(Enviar(HttpMethod.Get, "produtos?filtro=CAMISETA&nroRegistros=10&pagina=1", auth).Content.ReadAsStringAsync().Result);
            Assert.Equal(59.90m, (decimal)Assert.Single(produtos)["valorvenda"]);

            var formas = JArray.Parse(Enviar(HttpMethod.Get, "formapagamento?clienteinformado=false", auth).Content.ReadAsStringAsync().Result);
            Assert.Equal("DINHEIRO", (string)Assert.Single(formas)["fpg_descricao"]);

            // The body uses the relaxed JSON form that Json.NET reads: unquoted names and single
            // quotes. The total 119.80 is 2 × 59.90.
            var preVenda = @"{ usuario: { usu_id: 7, usu_nome: 'MARIA' }, data: '2026-12-10T12:00:00Z', formaPagamento: { fpg_id: 1, fpg_descricao: 'DINHEIRO' },
                               condicaoPagamento: {}, cliente: { pes_nome: 'ANA SOUZA', pef_cpf: '52998224725' }, valorDesconto: 0, valorTotal: 119.80, numeroPreVenda: 'PV-1',
                               itens: [ { pro_id: 10, quantidade: 2, valorvenda: 59.90, valordesconto: 0, pro_descricao: 'CAMISETA', ean: '7890000000017' } ] }";
            var postado = Enviar(HttpMethod.Post, "prevenda", auth, preVenda);
            Assert.Equal(HttpStatusCode.OK, postado.StatusCode);

            // The pre-sale is read back through PreVendaAppService instead of a route, which
            // checks what was actually stored. quantidadeItens is 1 for a line of two units, so it
            // counts lines, not units.
            var lista = JArray.Parse(new PreVendaAppService().ListarTodos("PV-1", null));
            var lida = Assert.Single(lista);
            Assert.Equal("ANA SOUZA", (string)lida["cli_nome"]);
            Assert.Equal(119.80m, (decimal)lida["pre_valor"]);
            Assert.Equal(1, (int)lida["quantidadeItens"]);
        }

        [Fact]
        public void SenhaErradaNaoEntra()
        {
            var errada = Autorizacao("maria@loja.com", "outra");

            // A wrong password is refused on login and also on the other protected routes, not
            // only at login.
            Assert.Equal(HttpStatusCode.Unauthorized, Enviar(HttpMethod.Get, "login", errada).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, Enviar(HttpMethod.Get, "clientes?filtro=ANA&nroRegistros=10&pagina=1", errada).StatusCode);
            // A request with no Authorization header is refused as well.
            Assert.Equal(HttpStatusCode.Unauthorized, Enviar(HttpMethod.Get, "produtos?nroRegistros=10&pagina=1", null).StatusCode);

            // A senha gerencial errada ("outra", cifrada como o aplicativo manda) também não.
            new RepositorioBase<LocaisEmpresa>(new BancoDados()).Incluir(new LocaisEmpresa { loc_id = Program.CodigoLocal, loc_senhagerencial = CriptografiaHelper.Sha1("gerente") });
            // This route gets no Authorization header. The manager password travels in the body,
            // and the stored hash it is checked against belongs to the LocaisEmpresa row whose
            // loc_id is Program.CodigoLocal.
            Assert.Equal(HttpStatusCode.Unauthorized, Enviar(HttpMethod.Get, "senhagerencial", null, "PUVtYzBWM2I=").StatusCode);
        }

        [Fact]
        public void EstadoBaixadoDoErpVemComONome()
        {
            // The using block disposes ApiErpLocal right after the state download, so the route
            // below is answered only from the local database. The downloaded est_descricao comes
            // back from the route as est_nome.
            using (new ApiErpLocal(HttpStatusCode.OK, "{\"dados\":[{\"est_id\":43,\"est_descricao\":\"RIO GRANDE DO SUL\",\"est_sigla\":\"RS\",\"pse_id\":1058}]}"))
                new SincronizaDadosAppService().AtualizarDados("Estado");

            var estados = JArray.Parse(Enviar(HttpMethod.Get, "estado?pse_id=1058", Autorizacao("maria@loja.com", "segredo")).Content.ReadAsStringAsync().Result);
            Assert.Equal("RIO GRANDE DO SUL", (string)Assert.Single(estados)["est_nome"]);
        }

        /// <summary>O cliente que o aplicativo acha no ERP (Cliente/ListaCliente) e edita: o telefone volta ao ERP com o seu código, não como um novo.</summary>
        [Fact]
        public void ClienteDoErpEditadoPeloAplicativoLevaOCodigoDoTelefone()
        {
            var auth = Autorizacao("maria@loja.com", "segredo");
            // ApiErpLocal answers every request with this one customer and records each request it
            // gets in Recebidos. Both the search and the edit below reach it.
            using (var erp = new ApiErpLocal(HttpStatusCode.OK, "{ cli_id: 5, pes_id: 9, pes_nome: 'CLARA', pes_fisicajuridica: 1, pef_cpf: '39053344705', enderecos: [], telefones: [ { psc_id: 4, tpt_id: 2, psc_numero: '11999990000', psc_principal: true } ] }"))
            {
                // The search is by CPF, and the customer is found only through the ERP answer, not
                // in the local database.
                var cliente = (JObject)JArray.Parse(Enviar(HttpMethod.Get, "clientes?filtro=39053344705&nroRegistros=10&pagina=1", auth).Content.ReadAsStringAsync().Result).Single();
                // The phones are fetched with the Id from the search result. Sending them back in
                // the edited customer is what carries the ERP's psc_id.
                cliente["telefone"] = JArray.Parse(Enviar(HttpMethod.Get, "telefonecliente?ClienteId=" + cliente["Id"], auth).Content.ReadAsStringAsync().Result);
                cliente["endereco"] = new JArray();
                Assert.Equal(HttpStatusCode.OK, Enviar(HttpMethod.Post, "alterar", auth, cliente.ToString()).StatusCode);

                // Each recorded request starts with its method and path. The JSON body begins at
                // the first '{', which is why the text is cut there before parsing.
                var edicao = erp.Recebidos.Single(r => r.StartsWith("POST /api/Cliente/Editar"));
                // The edit sent to the ERP must keep psc_id 4 from the ERP's phone, so the phone
                // is edited rather than added as a new one.
                Assert.Equal(4, (long)JObject.Parse(edicao.Substring(edicao.IndexOf('{')))["listaTelefones"].Single()["psc_id"]);
            }
        }

        [Fact]
        public void CondicionalFicaComOClienteDoCpfInformado()
        {
            // Incluir returns the stored entity, whose Id is the local key used in the assertion
            // below.
            var bia = new RepositorioBase<Cliente>(new BancoDados()).Incluir(new Cliente { pes_nome = "BIA LIMA", pef_cpf = "11144477735", pes_fisicajuridica = 1 });
            var condicional = @"{ usu_id: 7, numero: 'C-1', cliente: { pes_nome: 'BIA LIMA', pef_cpf: '11144477735' }, dataRetorno: '2026-12-20T12:00:00Z',
                                  itens: [ { pro_id: 10, quantidade: 1, valorvenda: 59.90 } ] }";

            Assert.Equal(HttpStatusCode.OK, Enviar(HttpMethod.Post, "condicional", Autorizacao("maria@loja.com", "segredo"), condicional).StatusCode);
            // Two customers exist at this point. The condicional must point at the one whose CPF
            // is in the body, not at the first seeded customer.
            Assert.Equal((long)bia.Id, new RepositorioBase<VendaCondicional>(new BancoDados()).ListarTodos().Single().ClienteId);
        }

        /// <summary>A condicional de quem não é vendedor falha (500) sem deixar transação aberta: a pré-venda seguinte fica gravada.</summary>
        [Fact]
        public void PreVendaGravadaDepoisDaCondicionalQueFalha()
        {
            // User 8 has the same password but no Vendedor row.
            new RepositorioBase<Usuario>(new BancoDados()).Incluir(new Usuario { usu_id = 8, usu_nome = "JOSE", usu_email = "jose@loja.com", usu_senha = CriptografiaHelper.Sha1("segredo"), usu_ativo = true });
            var auth = Autorizacao("jose@loja.com", "segredo");
            var condicional = @"{ usu_id: 8, numero: 'C-2', cliente: { pef_cpf: '52998224725' }, dataRetorno: '2026-12-20T12:00:00Z', itens: [ { pro_id: 10, quantidade: 1, valorvenda: 59.90 } ] }";
            // The 500 comes from the user having no seller.
            Assert.Equal(HttpStatusCode.InternalServerError, Enviar(HttpMethod.Post, "condicional", auth, condicional).StatusCode);

            // The pre-sale by the same user must still be stored. This shows the failed
            // condicional left no transaction open that would block or roll back later writes.
            Assert.Equal(HttpStatusCode.OK, Enviar(HttpMethod.Post, "prevenda", auth, @"{ usuario: { usu_id: 8 }, data: '2026-12-10T12:00:00Z', formaPagamento: {}, condicaoPagamento: {}, cliente: {},
                valorTotal: 59.90, numeroPreVenda: 'PV-2', itens: [ { pro_id: 10, quantidade: 1, valorvenda: 59.90 } ] }").StatusCode);
            Assert.Single(JArray.Parse(new PreVendaAppService().ListarTodos("PV-2", null)));
        }

        /// <summary>O login feito com o ERP parado depois da abertura do PDV entra sem deixar transação aberta: o orçamento e a pré-venda seguintes ficam gravados.</summary>
        [Fact]
        public void LoginComErpParadoDeixaOrcamentoEPreVendaGravados()
        {
            var bd = new BancoDados();
            // A Pdv row is needed for the login path that runs with the ERP flagged as connected.
            new RepositorioBase<Pdv>(bd).Incluir(new Pdv { pdv_id = 4, emp_id = 1, loc_id = 2, NroCaixa = 3 });
            var cliente = new RepositorioBase<Cliente>(bd).ListarTodos().Single();
            // O PDV abriu com o ERP no ar (connectionApi) e o ERP parou: nada responde no endereço da API.
            Program.ApiMelbeTro = "http://localhost:" + PortaLivre() + "/api/";
            Program.connectionApi = true;
            try
            {
                // Login still succeeds while the ERP cannot be reached.
                Assert.True((bool)JObject.Parse(new LoginAppService().EfetuarLogin("maria@loja.com", "segredo"))["login"]);

                Assert.NotNull(new OrcamentoAppService().Incluir("{\"ClienteId\":" + cliente.Id + ",\"ven_id\":3,\"orc_datainclusao\":\"2026-12-14T10:00:00\",\"orc_datavalidade\":\"2026-12-24T10:00:00\"," +
                    "\"itens\":[{\"pro_id\":10,\"oit_qtde\":1,\"oit_valorunitario\":59.90}],\"formasPagamento\":[{\"orf_pagamento\":1,\"fpg_id\":1,\"orf_valortotal\":59.90}]}"));
                // With the ERP unreachable, the orçamento is queued in SincronizacaoDadosPendentes
                // under its ERP route. It is the only pending row, so the login queued nothing.
                Assert.Equal("Orcamento/IncluirOrcamento", new RepositorioBase<SincronizacaoDadosPendentes>(new BancoDados()).ListarTodos().Single().url);
                Assert.Equal(HttpStatusCode.OK, Enviar(HttpMethod.Post, "prevenda", Autorizacao("maria@loja.com", "segredo"), @"{ usuario: { usu_id: 7 }, data: '2026-12-10T12:00:00Z', formaPagamento: {}, condicaoPagamento: {}, cliente: {},
                    valorTotal: 59.90, numeroPreVenda: 'PV-3', itens: [ { pro_id: 10, quantidade: 1, valorvenda: 59.90 } ] }").StatusCode);
                Assert.Single(JArray.Parse(new PreVendaAppService().ListarTodos("PV-3", null)));
            }
            finally
            {
                // These statics are shared by every test in the collection. Login fills DadosLogin
                // and VendedorUsuario, so all four are cleared even if an assertion failed.
                Program.ApiMelbeTro = null;
                Program.connectionApi = false;
                Program.DadosLogin = null;
                Program.VendedorUsuario = null;
            }
        }
    }
}
