/*
 * Starts the desktop point of sale and holds process-wide state in static fields. Main sets the
 * pt-BR culture, reads API addresses from the app settings and probes connectivity. It takes
 * company and location ids from the first local Pdv row and may start the Grapevine REST server
 * for pre-sales. Then it runs FormPrincipal, and the REST server is stopped after the loop ends or
 * in FinalizarAplicativo.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO;
using MelbeTro.PDV.Desktop.Util;

namespace MelbeTro.PDV.Desktop
{
    public static class Program
    {
        public static string ApiMelbeTro;
        public static string ApiGestor;
        public static string urlUpdatePdv;
        public static string UrlAssinaturaCondicional;
        /// <summary>
        /// Computed once at startup. It stays false when there is no internet or the API address
        /// gives no HTTP answer.
        /// </summary>
        public static bool connectionApi;

        public static RetornoLogin DadosLogin;
        public static string SenhaUsuario;
        public static int CodigoEmpresa;
        public static long CodigoLocal;
        public static long? VendedorUsuario;
        public static bool usuarioSuporte;
        public static string numeroCupom;
        public static string TokenApiGestor;
        public static DateTime TokenApiGestorExpiraEm;
        public static long? CodigoListaPrecoPadraoLocal;
        public static string CodigoPrecoPadraoLocal;

        public static Grapevine.Server.RestServer ServidorRest;

        [STAThread]
        static void Main()
        {
            // Os valores da página e das telas vêm no formato brasileiro (vírgula decimal).
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("pt-BR");
            // The defaults above only reach threads created later, so the already running main
            // thread is set too.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture = CultureInfo.DefaultThreadCurrentCulture;

            ApiMelbeTro = ConfigurationManager.AppSettings["ApiMelbeTro"];
            ApiGestor = ConfigurationManager.AppSettings["ApiGestor"];
            urlUpdatePdv = ConfigurationManager.AppSettings["urlUpdatePdv"];
            UrlAssinaturaCondicional = ConfigurationManager.AppSettings["UrlAssinaturaCondicional"];
            connectionApi = Internet.Conectado() && ApiResponde();

            var bancoDados = new BancoDados();
            var pdv = new RepositorioBase<Pdv>(bancoDados).ListarTodos().FirstOrDefault();
            // With no Pdv row, CodigoEmpresa and CodigoLocal keep their default of zero.
            if (pdv != null)
            {
                CodigoEmpresa = pdv.emp_id;
                CodigoLocal = pdv.loc_id;
            }

            var configPdv = new RepositorioBase<ConfigPdv>(bancoDados).ListarTodos().FirstOrDefault();
            // Starts only when pre-sale use is enabled and a port is set. Host "+" listens on
            // every host name for that port.
            if (configPdv != null && configPdv.UtilizaPreVenda && configPdv.PortaPreVenda.HasValue)
            {
                ServidorRest = new Grapevine.Server.RestServer { Host = "+", Port = configPdv.PortaPreVenda.Value.ToString() };
                ServidorRest.Start();
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormPrincipal());
            ServidorRest?.Stop();
        }

        public static void FinalizarAplicativo()
        {
            ServidorRest?.Stop();
            Application.Exit();
        }

        private static bool ApiResponde()
        {
            try
            {
                var requisicao = WebRequest.Create(ApiMelbeTro);
                requisicao.Timeout = 5000;
                requisicao.GetResponse().Close();
                return true;
            }
            catch (WebException e)
            {
                // An HTTP error status still brings a response, which proves the server answered,
                // so it counts as reachable. Timeouts and connection failures carry none.
                return e.Response != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
