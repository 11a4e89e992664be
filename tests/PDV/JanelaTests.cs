/*
 * Runs the real PDV startup. The constructor stores a PDV and a configuration that turns on the
 * pre-sale REST server on a free port, then calls the non-public Program.Main through reflection
 * on a background STA thread. It then polls the WinForms open-forms list until the main window
 * appears. Dispose closes the app on the UI thread, waits for the thread, and puts back the
 * culture defaults and Program statics that startup changed, so later tests in the shared
 * collection start clean.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop;
using MelbeTro.PDV.Desktop.AppServices;
using MelbeTro.Tests.DataLocal;
using Xunit;

namespace MelbeTro.Tests.PDV
{
    /// <summary>
    /// O PDV iniciado pelo Program.Main (precisa de uma tela: xvfb-run): a janela principal com os AppServices na página,
    /// o servidor REST da pré-venda quando a configuração o liga, e os avisos que aparecem na janela.
    /// </summary>
    [Collection("BancoDadosLocal")]
    public class JanelaTests : BancoDadosLocalTemporario
    {
        private readonly int _porta;
        private readonly Thread _programa;
        private readonly FormPrincipal _janela;

        public JanelaTests()
        {
            // A free port, so the pre-sale server does not clash with anything already listening.
            _porta = RestServerTests.PortaLivre();
            var bd = new BancoDados();
            new RepositorioBase<Pdv>(bd).Incluir(new Pdv { pdv_id = 4, emp_id = 1, loc_id = 2 });
            new RepositorioBase<ConfigPdv>(bd).Incluir(new ConfigPdv { UtilizaPreVenda = true, PortaPreVenda = _porta });

            // Main is static and non-public, so it can only be reached through reflection.
            var main = typeof(Program).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            _programa = new Thread(() => main.Invoke(null, null)) { IsBackground = true };
            // WinForms needs a single-threaded apartment, so the thread must be STA.
            _programa.SetApartmentState(ApartmentState.STA);
            _programa.Start();
            // Polls every 100 ms for up to 30 s. If the form never appears, _janela stays null,
            // and the tests fail on their NotNull checks.
            for (var i = 0; i < 300 && _janela == null; i++)
            {
                Thread.Sleep(100);
                _janela = (FormPrincipal)System.Windows.Forms.Application.OpenForms["FormPrincipal"];
            }
        }

        public override void Dispose()
        {
            // Runs FinalizarAplicativo on the window's own thread. The ?. skips this when the
            // window never opened.
            _janela?.Invoke((Action)Program.FinalizarAplicativo);
            // Waits at most 30 s, so a hung shutdown cannot block the test run.
            _programa.Join(30000);
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = null;
            Program.CodigoEmpresa = 0;
            Program.CodigoLocal = 0;
            Program.connectionApi = false;
            Program.ApiMelbeTro = null;
            base.Dispose();
        }

        [Fact]
        public void ProgramAbreAJanelaComOsServicosEOServidorDaPreVenda()
        {
            Assert.NotNull(_janela);
            // Startup took the local (2) from the stored PDV row.
            Assert.Equal(2, Program.CodigoLocal);
            Assert.True(_janela.browserUi.JavascriptObjectRepository.IsBound("parcelaAppService"));
            Assert.True(_janela.browserUi.JavascriptObjectRepository.IsBound("aplicacaoService"));
            using (var http = new HttpClient())
                Assert.Equal("OK", http.GetStringAsync("http://localhost:" + _porta + "/testeConexao").Result.Trim('"'));
        }

        [Fact]
        public void AvisoDeCertificadoPertoDeVencerNaJanela()
        {
            Assert.NotNull(_janela);
            new RepositorioBase<LocalConfigNFe>(new BancoDados()).Incluir(new LocalConfigNFe
            {
                lcn_id = 1, loc_id = 2, lcn_certificadoa1 = new byte[] { 1 }, lcn_validadecertificado = DateTime.Now.AddDays(5).AddHours(1)
            });

            new NotificacaoAppService().GerarNotificacaoCertificadoDigitalEmpresa();

            // The notice reaches the window as a script run in the browser control.
            Assert.Contains(_janela.browserUi.ScriptsExecutados, s => s.Contains("irá vencer em 5 dias"));
        }
    }
}
