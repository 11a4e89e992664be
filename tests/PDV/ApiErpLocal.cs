using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using MelbeTro.PDV.Desktop;

namespace MelbeTro.Tests.PDV
{
    /// <summary>
    /// A rota da API do ERP que um teste do PDV precisa, neste computador: responde a cada pedido com o status e o
    /// corpo dados e guarda o que recebeu ("MÉTODO /caminho?consulta corpo"). Program.ApiMelbeTro aponta para ela.
    /// </summary>
    public sealed class ApiErpLocal : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        public readonly List<string> Recebidos = new List<string>();

        public ApiErpLocal(HttpStatusCode status, string resposta)
        {
            var porta = RestServerTests.PortaLivre();
            _listener.Prefixes.Add("http://localhost:" + porta + "/api/");
            _listener.Start();
            Task.Run(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext contexto;
                    try { contexto = _listener.GetContext(); } catch (Exception) { return; }
                    using (var leitor = new StreamReader(contexto.Request.InputStream))
                        lock (Recebidos) Recebidos.Add(contexto.Request.HttpMethod + " " + contexto.Request.Url.PathAndQuery + " " + leitor.ReadToEnd());
                    var corpo = Encoding.UTF8.GetBytes(resposta);
                    contexto.Response.StatusCode = (int)status;
                    contexto.Response.OutputStream.Write(corpo, 0, corpo.Length);
                    contexto.Response.Close();
                }
            });
            Program.ApiMelbeTro = "http://localhost:" + porta + "/api/";
            Program.connectionApi = true;
        }

        public void Dispose()
        {
            _listener.Close();
            Program.ApiMelbeTro = null;
            Program.connectionApi = false;
        }
    }
}
