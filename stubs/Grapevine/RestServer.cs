// Stand-in for Grapevine 4 (Grapevine.Server.RestServer): an HttpListener server that finds the [RestResource] classes of the loaded
// assemblies and hands each request to the [RestRoute] method whose HttpMethod (ALL takes any) and PathInfo match.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Grapevine.Interfaces.Server;
using Grapevine.Server.Attributes;
using Grapevine.Shared;
using HttpStatusCode = Grapevine.Shared.HttpStatusCode;
using HttpMethod = Grapevine.Shared.HttpMethod;

namespace Grapevine.Server
{
    public class RestServer : IDisposable
    {
        private HttpListener _listener;
        private List<Rota> _rotas;

        public string Host { get; set; } = "localhost";
        public string Port { get; set; } = "1234";
        public bool IsListening => _listener != null && _listener.IsListening;

        private class Rota
        {
            public HttpMethod Metodo;
            public string Caminho;
            public Type Classe;
            public MethodInfo Acao;
        }

        public void Start()
        {
            if (IsListening) return;
            _rotas = LocalizarRotas();
            _listener = new HttpListener();
            _listener.Prefixes.Add("http://" + Host + ":" + Port + "/");
            _listener.Start();
            Task.Run(() => Escutar(_listener));
        }

        public void Stop()
        {
            if (_listener == null) return;
            var listener = _listener;
            _listener = null;
            try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
        }

        public void Dispose()
        {
            Stop();
        }

        private static List<Rota> LocalizarRotas()
        {
            var rotas = new List<Rota>();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] tipos;
                try { tipos = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { tipos = e.Types.Where(t => t != null).ToArray(); }

                foreach (var tipo in tipos)
                {
                    var recurso = tipo.GetCustomAttribute<RestResourceAttribute>();
                    if (recurso == null) continue;
                    foreach (var metodo in tipo.GetMethods(BindingFlags.Public | BindingFlags.Instance))
                    {
                        foreach (var rota in metodo.GetCustomAttributes<RestRouteAttribute>())
                            rotas.Add(new Rota { Metodo = rota.HttpMethod, Caminho = (recurso.BasePath ?? "").TrimEnd('/') + rota.PathInfo, Classe = tipo, Acao = metodo });
                    }
                }
            }
            return rotas;
        }

        private void Escutar(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext contexto;
                try { contexto = listener.GetContext(); }
                catch (Exception) { return; }
                Task.Run(() => Atender(contexto));
            }
        }

        private void Atender(HttpListenerContext contextoListener)
        {
            var contexto = new HttpContext(contextoListener);
            try
            {
                foreach (var rota in _rotas)
                {
                    if (rota.Metodo != HttpMethod.ALL && rota.Metodo != contexto.Request.HttpMethod) continue;
                    // Matches the whole path literally, ignoring case; Grapevine 4 treats PathInfo
                    // as a pattern, allowing [name] parameters and regular expressions, which this
                    // stub does not.
                    if (!string.Equals(rota.Caminho, contexto.Request.PathInfo, StringComparison.OrdinalIgnoreCase)) continue;

                    rota.Acao.Invoke(Activator.CreateInstance(rota.Classe), new object[] { contexto });
                    if (contexto.WasRespondedTo) return;
                    // A route that sets a status without a body (e.g. 422 with a description) is answered as it stands.
                    if (contexto.Response.StatusCode != HttpStatusCode.Ok)
                    {
                        contexto.Response.SendResponse(contexto.Response.StatusCode, contexto.Response.StatusDescription);
                        return;
                    }
                }
                contexto.Response.SendResponse(HttpStatusCode.NotFound, "Not Found");
            }
            catch (Exception e)
            {
                var erro = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                if (!contexto.WasRespondedTo)
                    contexto.Response.SendResponse(HttpStatusCode.InternalServerError, erro.Message);
            }
        }
    }

    internal class HttpContext : IHttpContext
    {
        public HttpContext(HttpListenerContext contexto)
        {
            Request = new HttpRequest(contexto.Request);
            Response = new HttpResponse(contexto.Response);
        }

        public IHttpRequest Request { get; }
        public IHttpResponse Response { get; }
        public bool WasRespondedTo => Response.ResponseSent;
    }

    internal class HttpRequest : IHttpRequest
    {
        private readonly HttpListenerRequest _request;
        private string _payload;

        public HttpRequest(HttpListenerRequest request)
        {
            _request = request;
            HttpMethod = ContentTypeExtensions.FromString(request.HttpMethod);
        }

        public HttpMethod HttpMethod { get; }
        public string PathInfo => _request.Url.AbsolutePath;
        public NameValueCollection QueryString => _request.QueryString;
        public NameValueCollection Headers => _request.Headers;

        public string Payload
        {
            get
            {
                if (_payload != null) return _payload;
                if (!_request.HasEntityBody) return _payload = "";
                using (var leitor = new StreamReader(_request.InputStream, _request.ContentEncoding ?? Encoding.UTF8))
                    return _payload = leitor.ReadToEnd();
            }
        }
    }

    internal class HttpResponse : IHttpResponse
    {
        private readonly HttpListenerResponse _response;

        public HttpResponse(HttpListenerResponse response)
        {
            _response = response;
        }

        public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.Ok;
        public string StatusDescription { get; set; }
        public ContentType ContentType { get; set; } = ContentType.TEXT;
        public Encoding ContentEncoding { get; set; } = Encoding.UTF8;
        public bool ResponseSent { get; private set; }

        public void AppendHeader(string name, string value)
        {
            _response.AppendHeader(name, value);
        }

        public void SendResponse(string response)
        {
            SendResponse(response, false);
        }

        public void SendResponse(string response, bool isFilePath)
        {
            Enviar(isFilePath ? File.ReadAllBytes(response) : ContentEncoding.GetBytes(response ?? ""));
        }

        public void SendResponse(HttpStatusCode statusCode, string response = null)
        {
            StatusCode = statusCode;
            SendResponse(response ?? "", false);
        }

        private void Enviar(byte[] conteudo)
        {
            if (ResponseSent) return;
            ResponseSent = true;
            _response.StatusCode = (int)StatusCode;
            if (!string.IsNullOrEmpty(StatusDescription))
                _response.StatusDescription = StatusDescription.Replace("\r", " ").Replace("\n", " ");
            _response.ContentType = ContentType.ToValue() + "; charset=" + ContentEncoding.WebName;
            _response.ContentLength64 = conteudo.Length;
            _response.OutputStream.Write(conteudo, 0, conteudo.Length);
            _response.OutputStream.Close();
        }
    }
}
