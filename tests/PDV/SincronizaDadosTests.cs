/*
 * Tests how the point-of-sale desktop code exchanges data with the ERP over HTTP and writes the
 * results into the local database. SincronizaDadosTests starts its own HttpListener, which answers
 * one request with a fixed body and records the method, path and body it received, and points
 * Program.ApiMelbeTro at it. DownloadDadosTests instead wraps each call in ApiErpLocal, which is
 * built from one status and one body. Both classes belong to the BancoDadosLocal collection, so
 * xUnit runs their tests one at a time on the shared local database, and each assertion reads rows
 * back through fresh BancoDados instances.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop;
using MelbeTro.Tests.DataLocal;
using MelbeTro.PDV.Desktop.AppServices;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MelbeTro.Tests.PDV
{
    /// <summary>
    /// Um envio da fila (SincronizacaoDadosPendentes) para a API do ERP, aqui um pequeno servidor neste computador:
    /// enviado, a linha sai da fila e o registro local recebe o código que o ERP devolveu.
    /// </summary>
    [Collection("BancoDadosLocal")]
    public class SincronizaDadosTests : BancoDadosLocalTemporario
    {
        /// <summary>
        /// The background task calls GetContext only once, so this listener answers a single
        /// request, and a second call from the code under test would get no reply.
        /// </summary>
        private readonly HttpListener _erp = new HttpListener();
        /// <summary>
        /// Holds "METHOD path body" from that one request; it stays null if no request arrives,
        /// which makes the string assertions fail.
        /// </summary>
        private string _recebido;

        public SincronizaDadosTests()
        {
            var porta = RestServerTests.PortaLivre();
            // HttpListener prefixes must end with a slash, and this one gives the same base URL
            // that is later stored in Program.ApiMelbeTro.
            _erp.Prefixes.Add("http://localhost:" + porta + "/api/");
            _erp.Start();
            // Runs on a pool thread so the constructor can return while GetContext blocks; the
            // HTTP call made by the test is what releases it.
            Task.Run(() =>
            {
                var contexto = _erp.GetContext();
                using (var leitor = new StreamReader(contexto.Request.InputStream))
                    _recebido = contexto.Request.HttpMethod + " " + contexto.Request.Url.AbsolutePath + " " + leitor.ReadToEnd();
                // The 321 sent back here is the value the tests later expect to find in
                // Cliente.cli_id.
                var resposta = Encoding.UTF8.GetBytes("{\"cli_id\": 321}");
                contexto.Response.StatusCode = 200;
                contexto.Response.OutputStream.Write(resposta, 0, resposta.Length);
                contexto.Response.Close();
            });
            // Program.ApiMelbeTro and connectionApi are static, so they are set only after Start
            // and are cleared again in Dispose.
            Program.ApiMelbeTro = "http://localhost:" + porta + "/api/";
            Program.connectionApi = true;
        }

        public override void Dispose()
        {
            // Closing the listener also ends a GetContext that is still waiting in a test that
            // never sent a request, and resetting the statics keeps later tests in the collection
            // from reaching a closed port.
            _erp.Close();
            Program.ApiMelbeTro = null;
            Program.connectionApi = false;
            base.Dispose();
        }

        [Fact]
        public void EnvioDaFilaGravaOCodigoDoErpERemoveOPendente()
        {
            // The client is stored locally first, because its local Id is what the queue row
            // points at.
            var cliente = new RepositorioBase<Cliente>(new BancoDados()).Incluir(new Cliente { pes_nome = "ANA SOUZA", pef_cpf = "52998224725" });
            var sincroniza = new SincronizaDadosAppService();
            var id = sincroniza.Incluir(new SincronizacaoDadosPendentes("Cliente/Incluir", "POST", "{\"pes_nome\":\"ANA SOUZA\"}", "cliente", cliente.Id.Value, "cli_id"));

            // Sends only the queue row with this Id.
            sincroniza.Enviar(id);

            Assert.Equal("POST /api/Cliente/Incluir {\"pes_nome\":\"ANA SOUZA\"}", _recebido);
            // After a successful send, the queue table is empty.
            Assert.Equal(0, new RepositorioBase<SincronizacaoDadosPendentes>(new BancoDados()).TotalRegistros());
            // The cli_id 321 from the response is written to the Cliente row named by the table
            // and the local Id stored in the queue row.
            Assert.Equal(321, new RepositorioBase<Cliente>(new BancoDados()).BuscarPorId(cliente.Id).cli_id);
        }

        /// <summary>Na passagem da fila, a nota já enviada pela sua contingência, e removida, é pulada sem derrubar o envio.</summary>
        [Fact]
        public void NotaJaEnviadaPelaContingenciaEhPuladaNaPassagemDaFila()
        {
            var fila = new RepositorioBase<SincronizacaoDadosPendentes>(new BancoDados());
            var incluidaAntes = DateTime.Now.AddMinutes(-10);
            // Both rows use local Id 7, so the contingency row and the include row refer to the
            // same note, and both get an inclusion time ten minutes before the run.
            fila.Incluir(new SincronizacaoDadosPendentes("NotaFiscal/Contingencia", "POST", "{}", "NotaFiscalContingencia", 7) { datainclusao = incluidaAntes });
            fila.Incluir(new SincronizacaoDadosPendentes("NotaFiscal/Incluir", "POST", "{\"dadosDestinatario\":{\"pes_id\":{\"pes_id\":1}}}", "NotaFiscal", 7) { datainclusao = incluidaAntes });

            // Every call gets ntf_id 70 with empty receivable and card lists.
            using (var erp = new ApiErpLocal(HttpStatusCode.OK, "{\"ntf_id\":70,\"contaPagarReceber\":[],\"recebimentosCartao\":[]}"))
            {
                // The whole queue is sent without an Id, and the success message shows that the
                // skipped note did not abort the run.
                Assert.Equal("Dados sincronizados com Sucesso!", new SincronizaDadosAppService().Enviar());
                // Two requests reached the server, one for each queued row, and the queue ends
                // empty.
                Assert.Equal(2, erp.Recebidos.Count);
            }
            Assert.Equal(0, fila.TotalRegistros());
        }

        /// <summary>O cliente ainda não enviado, enviado direto ao ERP, guarda o código que o ERP devolveu e não fica para o próximo envio.</summary>
        [Fact]
        public void ClienteEnviadoDiretoGuardaOCodigoDoErp()
        {
            // A Pdv row with pdv_id 1 and emp_id 1 exists before the send.
            new RepositorioBase<Pdv>(new BancoDados()).Incluir(new Pdv { pdv_id = 1, emp_id = 1 });
            // cli_id is left unset, so the client counts as not yet sent to the ERP.
            var cliente = new RepositorioBase<Cliente>(new BancoDados()).Incluir(new Cliente { pes_nome = "ANA SOUZA", pes_idestrangeiro = "1", pef_cpf = "52998224725" });

            new ClienteAppService().EnviarClientesMelbetro();

            // Only the start is checked, since the body is built by the service. The route here is
            // lower-case "cliente/Incluir", unlike the queued route in the first test.
            Assert.StartsWith("POST /api/cliente/Incluir ", _recebido);
            Assert.Equal(321, new RepositorioBase<Cliente>(new BancoDados()).BuscarPorId(cliente.Id).cli_id);
        }
    }
}

namespace MelbeTro.Tests.PDV
{
    /// <summary>
    /// Download do ERP (aqui ApiErpLocal, o mesmo corpo para toda entidade) gravado no banco local: cada linha do ERP
    /// uma vez, ligada ao seu cliente, e o banco livre depois de uma sincronização que falha.
    /// </summary>
    [Collection("BancoDadosLocal")]
    public class DownloadDadosTests : PdvLogadoTemporario
    {
        /// <summary>
        /// One row carries the keys of many entities, so the same body can answer every download
        /// endpoint. Its pes_id 9 and cli_id 5 tie the address, phone, payment condition and extra
        /// field to one client.
        /// </summary>
        private const string Dados = "{\"dados\":[{\"cli_id\":5,\"pes_id\":9,\"pes_nome\":\"ANA SOUZA\",\"pee_id\":3,\"psc_id\":4,\"psc_numero\":\"51999990000\",\"fpg_id\":1,\"cpg_id\":2,\"cca_id\":6,\"cac_id\":7,\"cca_valor\":\"SANTOS\",\"loc_id\":-1,\"ban_id\":\"041\",\"cst_id\":\"000\",\"mdf_id\":\"65\",\"ump_id\":\"UN\"}]}";

        /// <summary>
        /// Runs every test with a logged-in PDV of pdv_id 4, company 1 and location 2.
        /// </summary>
        public DownloadDadosTests()
            : base(new Pdv { pdv_id = 4, emp_id = 1, loc_id = 2 })
        {
        }

        [Fact]
        public void SincronizarDuasVezesGuardaCadaLinhaUmaVezLigadaAoCliente()
        {
            using (new ApiErpLocal(HttpStatusCode.OK, Dados))
            {
                // The download runs twice with the same data; the second run must update existing
                // rows instead of adding copies.
                Assert.Equal("success|Download de Dados Realizado com Sucesso!", new SincronizaDadosAppService().Sincronizar());
                Assert.Equal("success|Download de Dados Realizado com Sucesso!", new SincronizaDadosAppService().Sincronizar());
            }

            // Single() fails if the second run duplicated the client.
            var cliente = new RepositorioBase<Cliente>(new BancoDados()).ListarTodos().Single();
            // The address and the phone must point at the local Id of that one client, not only
            // carry the ERP keys.
            Assert.Equal(cliente.Id, new RepositorioBase<ClienteEndereco>(new BancoDados()).ListarTodos().Single().ClienteId);
            Assert.Equal(cliente.Id, new RepositorioBase<ClienteTelefone>(new BancoDados()).ListarTodos().Single().ClienteId);
            Assert.Single(new RepositorioBase<FormaPgtoCondicaoPgto>(new BancoDados()).ListarTodos());
            // The extra field is read through its app service, and its value comes from cca_valor
            // in the download.
            Assert.Equal("SANTOS", (string)Newtonsoft.Json.Linq.JArray.Parse(new ClienteCampoAdicionalAppService().Listar(cliente.Id.Value)).Single()["cca_valor"]);
        }

        /// <summary>Orçamentos feitos com o ERP parado, ainda sem as suas chaves (cli_id, orc_id 0): a sincronização os deixa como estão.</summary>
        [Fact]
        public void OrcamentosAindaNaoEnviadosGuardamClienteItensEPagamento()
        {
            // The seller ven_id 5 that both budgets reference.
            new RepositorioBase<Vendedor>(new BancoDados()).Incluir(new Vendedor { ven_id = 5, ven_nome = "PEDRO" });
            var orcamentos = new OrcamentoAppService();
            var nomes = new[] { "JOAO", "ANA" };
            // Each budget gets its own new client, product 10+i and payment 10+i. So budget 0 has
            // product 10 and payment 10, and budget 1 has product 11 and payment 11, which makes
            // any swap between them visible.
            var feitos = nomes.Select((nome, i) => orcamentos.Incluir("{\"ClienteId\":" + new RepositorioBase<Cliente>(new BancoDados()).Incluir(new Cliente { pes_nome = nome }).Id +
                ",\"ven_id\":5,\"orc_datainclusao\":\"2026-12-14T10:00:00\",\"orc_datavalidade\":\"2026-12-24T10:00:00\",\"itens\":[{\"pro_id\":" + (10 + i) + ",\"oit_qtde\":1,\"oit_valorunitario\":10}]," +
                "\"formasPagamento\":[{\"orf_pagamento\":1,\"fpg_id\":1,\"orf_valortotal\":" + (10 + i) + "}]}")).ToList();

            // An empty "dados" list runs the full download with nothing to merge.
            using (new ApiErpLocal(HttpStatusCode.OK, "{\"dados\":[]}"))
                new SincronizaDadosAppService().Sincronizar();

            for (var i = 0; i < 2; i++)
            {
                // Each budget is reopened by its local Id after the download and must still show
                // its own client, item and payment.
                var aberto = JObject.Parse(orcamentos.RetornaOrcamento(feitos[i].Id.Value));
                Assert.Equal(nomes[i], (string)aberto["pes_nome"]);
                Assert.Equal(10 + i, (long)Assert.Single(aberto["itens"])["pro_id"]);
                Assert.Equal(10 + i, (decimal)Assert.Single(aberto["formasPagamento"])["orf_valortotal"]);
            }
            // No budget was added or removed by the download.
            Assert.Equal(2, JArray.Parse(orcamentos.ListarTodos(null, null)).Count);
        }

        /// <summary>
        /// O pedido feito no ERP abre com os seus itens, pagamento e cliente, pela sincronização dos pedidos e pela completa; o
        /// feito no PDV e ainda não enviado guarda os seus.
        /// </summary>
        [Fact]
        public void PedidoFeitoNoErpAbreComItensETotal()
        {
            var bd = new BancoDados();
            // The local client has cli_id 5 and pes_id 9, the same keys as the downloaded row, so
            // the ERP order can be linked to it.
            var cliente = new RepositorioBase<Cliente>(bd).Incluir(new Cliente { cli_id = 5, pes_id = 9, pes_nome = "ANA SOUZA" });
            new RepositorioBase<Produto>(bd).Incluir(new Produto { pro_id = 10 });
            // The order made at the PDV has no ped_id. Its one item is 1 × 50, so its total is 50.
            var doPdv = new RepositorioBase<Pedido>(bd).Incluir(new Pedido { cli_id = 5, ClienteId = cliente.Id.Value, ped_datavalidade = new DateTime(2026, 12, 24) });
            new RepositorioBase<PedidoItem>(bd).Incluir(new PedidoItem { PedidoId = doPdv.Id, pro_id = 10, pdi_quantidade = 1, pdi_valorunitario = 50 });
            var pedidos = new PedidoAppService();

            // Replace inserts the order fields just before "loc_id" in Dados, adding ERP order 6
            // with one item of 2 × 30 and a payment of 60.
            using (new ApiErpLocal(HttpStatusCode.OK, Dados.Replace("\"loc_id\"", "\"ped_id\":6,\"pdi_id\":11,\"pro_id\":10,\"pdi_quantidade\":2,\"pdi_valorunitario\":30,\"pfp_id\":12,\"pfp_valor\":60,\"loc_id\"")))
                for (var completa = 0; completa < 2; completa++)
                {
                    // Pass 0 starts SincronizarPedidos and polls SincronizandoPedidos every 50 ms
                    // until it returns false, since that sync keeps running after the call
                    // returns. Pass 1 runs the full download over the same data.
                    if (completa == 0)
                        for (pedidos.SincronizarPedidos(); pedidos.SincronizandoPedidos();)
                            System.Threading.Thread.Sleep(50);
                    else
                        new SincronizaDadosAppService().Sincronizar();

                    // The ERP order is found by its ERP key 6, and its ClienteId must be the local
                    // Id of the client with cli_id 5.
                    var doErp = new RepositorioBase<Pedido>(new BancoDados()).Buscar(p => p.ped_id == 6);
                    Assert.Equal(cliente.Id, doErp.ClienteId);
                    // The PDV order keeps its own validity date after the download.
                    Assert.Equal(new DateTime(2026, 12, 24), new RepositorioBase<Pedido>(new BancoDados()).BuscarPorId(doPdv.Id).ped_datavalidade);
                    var aberto = JObject.Parse(pedidos.RetornaPedido(doErp.Id.Value));
                    Assert.Equal(2m, (decimal)Assert.Single(aberto["itens"])["pdi_quantidade"]);
                    Assert.Equal(60m, (decimal)Assert.Single(aberto["formasPagamento"])["pfp_valor"]);
                    // The sorted totals are 50 for the PDV order and 60 for the ERP order (2 ×
                    // 30). On the second pass there are still only these two, so the full download
                    // did not duplicate order 6.
                    Assert.Equal(new[] { 50m, 60m }, JArray.Parse(pedidos.ListarTodos(null, null)).Select(p => (decimal)p["valorTotalPedido"]).OrderBy(v => v));
                }
        }

        [Fact]
        public void ParcelasListadasDeNovoNaoSeRepetem()
        {
            var cliente = new RepositorioBase<Cliente>(new BancoDados()).Incluir(new Cliente { cli_id = 5, pes_id = 9, pes_nome = "ANA SOUZA" });

            // This endpoint answers a bare array rather than a "dados" object.
            using (new ApiErpLocal(HttpStatusCode.OK, "[{\"cpr_id\":6,\"pes_id\":9,\"prc_id\":7,\"prc_valor\":10.0,\"prc_status\":1}]"))
            {
                // The first listing stores the installment, and the second must return it only
                // once.
                new ParcelaAppService().ListarParcelas(cliente.Id.ToString());
                Assert.Single(Newtonsoft.Json.Linq.JArray.Parse(new ParcelaAppService().ListarParcelas(cliente.Id.ToString())));
            }
        }

        /// <summary>Com o ERP fora do ar, listar as parcelas do cliente não deixa o banco travado.</summary>
        [Fact]
        public void ParcelasListadasComOErpForaDoArNaoTravamOBanco()
        {
            var cliente = new RepositorioBase<Cliente>(new BancoDados()).Incluir(new Cliente { cli_id = 5, pes_id = 9, pes_nome = "ANA SOUZA" });

            using (new ApiErpLocal(HttpStatusCode.OK, "[]"))
            {
                // The base URL is moved to a free port where nothing listens, so the request fails
                // to connect, and the listing still returns an empty array.
                Program.ApiMelbeTro = "http://localhost:" + RestServerTests.PortaLivre() + "/api/";
                Assert.Empty(JArray.Parse(new ParcelaAppService().ListarParcelas(cliente.Id.ToString())));
            }

            // An insert from another thread, through a new connection, has to finish. The Wait
            // would not complete normally if the failed listing had left the database held.
            Task.Run(() => new RepositorioBase<Cliente>(new BancoDados()).Incluir(new Cliente { pes_nome = "BIA" })).Wait();
        }

        /// <summary>As contas a receber baixadas ficam ligadas ao seu cliente e, a da venda, à sua nota, nenhuma no lugar de outra.</summary>
        [Fact]
        public void ContasBaixadasLigamSeAoClienteEANota()
        {
            var bd = new BancoDados();
            var cliente = new RepositorioBase<Cliente>(bd).Incluir(new Cliente { cli_id = 5, pes_id = 9, pes_nome = "ANA SOUZA" });
            // Note 40 is inserted first, so a lookup that ignores ntf_id would pick it instead of
            // note 50.
            new RepositorioBase<NotaFiscal>(bd).Incluir(new NotaFiscal { ntf_id = 40 });
            var nota = new RepositorioBase<NotaFiscal>(bd).Incluir(new NotaFiscal { ntf_id = 50 });
            // Receivable 6 belongs to note 50. Receivable 7 has no note, and both carry pes_id 9.
            new RepositorioBase<ContaPagarReceber>(bd).Incluir(new ContaPagarReceber { cpr_id = 6, pes_id = 9, ntf_id = 50, cpr_numerodocumento = "10" });
            new RepositorioBase<ContaPagarReceber>(bd).Incluir(new ContaPagarReceber { cpr_id = 7, pes_id = 9, cpr_numerodocumento = "20" });

            // Fills ClienteId on every receivable from the local client with the same pes_id.
            new ContaPagarReceberAppService().AtualizarIdCliente();

            var contas = new RepositorioBase<ContaPagarReceber>(new BancoDados()).ListarTodos().OrderBy(c => c.Id).ToList();
            Assert.Equal(new[] { "10", "20" }, contas.Select(c => c.cpr_numerodocumento));
            Assert.All(contas, c => Assert.Equal(cliente.Id, c.ClienteId));
            // Receivable 6 gets the local Id of the note with ntf_id 50, not the local Id of note
            // 40.
            Assert.Equal(nota.Id, contas[0].NotaFiscalId);
            // Asserts that the call returns 0 when given null and 8.
            Assert.Equal(0, new ContaPagarReceberAppService().AtualizaIdNotaContaPagarReceber(null, 8));
        }

        [Fact]
        public void SincronizacaoQueFalhaNaoDeixaOBancoTravado()
        {
            // The row's vnc_situacao "x" makes the conditional-sale step fail, and the returned
            // message names that step.
            using (new ApiErpLocal(HttpStatusCode.OK, "{\"dados\":[{\"pes_id\":9,\"vnc_situacao\":\"x\"}]}"))
                Assert.Contains("VENDACONDICIONAL", new SincronizaDadosAppService().Sincronizar());

            // O servidor REST grava de outra thread.
            Task.Run(() => new RepositorioBase<Cliente>(new BancoDados()).Incluir(new Cliente { pes_nome = "BIA" })).Wait();
        }
    }
}
