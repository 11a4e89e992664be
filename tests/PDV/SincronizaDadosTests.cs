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
        private readonly HttpListener _erp = new HttpListener();
        private string _recebido;

        public SincronizaDadosTests()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var porta = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            _erp.Prefixes.Add("http://localhost:" + porta + "/api/");
            _erp.Start();
            Task.Run(() =>
            {
                var contexto = _erp.GetContext();
                using (var leitor = new StreamReader(contexto.Request.InputStream))
                    _recebido = contexto.Request.HttpMethod + " " + contexto.Request.Url.AbsolutePath + " " + leitor.ReadToEnd();
                var resposta = Encoding.UTF8.GetBytes("{\"cli_id\": 321}");
                contexto.Response.StatusCode = 200;
                contexto.Response.OutputStream.Write(resposta, 0, resposta.Length);
                contexto.Response.Close();
            });
            Program.ApiMelbeTro = "http://localhost:" + porta + "/api/";
            Program.connectionApi = true;
        }

        public override void Dispose()
        {
            _erp.Close();
            Program.ApiMelbeTro = null;
            Program.connectionApi = false;
            base.Dispose();
        }

        [Fact]
        public void EnvioDaFilaGravaOCodigoDoErpERemoveOPendente()
        {
            var cliente = new RepositorioBase<Cliente>(new BancoDados()).Incluir(new Cliente { pes_nome = "ANA SOUZA", pef_cpf = "52998224725" });
            var sincroniza = new SincronizaDadosAppService();
            var id = sincroniza.Incluir(new SincronizacaoDadosPendentes("Cliente/Incluir", "POST", "{\"pes_nome\":\"ANA SOUZA\"}", "cliente", cliente.Id.Value, "cli_id"));

            sincroniza.Enviar(id);

            Assert.Equal("POST /api/Cliente/Incluir {\"pes_nome\":\"ANA SOUZA\"}", _recebido);
            Assert.Equal(0, new RepositorioBase<SincronizacaoDadosPendentes>(new BancoDados()).TotalRegistros());
            Assert.Equal(321, new RepositorioBase<Cliente>(new BancoDados()).BuscarPorId(cliente.Id).cli_id);
        }
    }
}
