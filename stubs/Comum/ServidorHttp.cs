// The listener loop the HTTP stand-ins share (library stubs/Comum, referenced by each of them): listens on the prefix, hands
// each request on a pool thread to the stand-in's handler and writes back the status it returns, with the body
// it set (text, or bytes of the content type it names); a handler that throws gets the stand-in's own error body, with status 500.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Stubs.Comum
{
    public sealed class ServidorHttp : IDisposable
    {
        public delegate int Tratador(HttpListenerRequest requisicao, out string resposta);
        public delegate int TratadorBytes(HttpListenerRequest requisicao, out byte[] resposta, ref string tipoConteudo);

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _tipoConteudo;
        private readonly TratadorBytes _tratar;
        private readonly Func<Exception, string> _falha;

        public ServidorHttp(string prefixo, string tipoConteudo, Tratador tratar, Func<Exception, string> falha)
            : this(prefixo, tipoConteudo, (HttpListenerRequest r, out byte[] b, ref string t) => { string texto; var s = tratar(r, out texto); b = Encoding.UTF8.GetBytes(texto ?? ""); return s; }, falha)
        {
        }

        public ServidorHttp(string prefixo, string tipoConteudo, TratadorBytes tratar, Func<Exception, string> falha)
        {
            _listener.Prefixes.Add(prefixo);
            _tipoConteudo = tipoConteudo;
            _tratar = tratar;
            _falha = falha;
        }

        public void Iniciar()
        {
            _listener.Start();
            new Thread(Atender) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        public static string LerCorpo(HttpListenerRequest requisicao)
        {
            using (var leitor = new StreamReader(requisicao.InputStream, Encoding.UTF8))
                return leitor.ReadToEnd();
        }

        private void Atender()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext contexto;
                try { contexto = _listener.GetContext(); }
                catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Responder(contexto));
            }
        }

        private void Responder(HttpListenerContext contexto)
        {
            int status;
            byte[] bytes;
            var tipo = _tipoConteudo;
            try
            {
                status = _tratar(contexto.Request, out bytes, ref tipo);
            }
            catch (Exception ex)
            {
                status = 500;
                bytes = Encoding.UTF8.GetBytes(_falha(ex) ?? "");
                tipo = _tipoConteudo;
            }
            try
            {
                contexto.Response.StatusCode = status;
                contexto.Response.ContentType = tipo;
                contexto.Response.ContentLength64 = bytes.Length;
                contexto.Response.OutputStream.Write(bytes, 0, bytes.Length);
                contexto.Response.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
