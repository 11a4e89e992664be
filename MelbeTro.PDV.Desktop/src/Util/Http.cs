/*
 * Sends requests to the ERP through one HttpClient shared by all instances, adding a Bearer token
 * when asked. It returns the status code and the body as text instead of throwing on error
 * statuses. The synchronous methods block on the async Enviar with .Result, so a connection
 * failure or the 100-second timeout reaches the caller as an AggregateException.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace MelbeTro.PDV.Desktop.Util
{
    /// <summary>
    /// Chamadas HTTP às APIs do ERP. Todas devolvem o status e o corpo da resposta; com addAutorization
    /// envia o token do login (ou o token informado no construtor) como Bearer.
    /// </summary>
    public class Http
    {
        /// <summary>
        /// Static, so every instance reuses the same connections; the timeout covers the whole
        /// request.
        /// </summary>
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(100) };

        private readonly string _token;

        public Http()
        {
        }

        public Http(string token)
        {
            _token = token;
        }

        public Tuple<HttpStatusCode, string> Get(string url, bool addAutorization = false)
        {
            return Enviar(HttpMethod.Get, url, null, addAutorization).Result;
        }

        public Tuple<HttpStatusCode, string> Post(string url, bool addAutorization)
        {
            return Enviar(HttpMethod.Post, url, null, addAutorization).Result;
        }

        public Tuple<HttpStatusCode, string> Post(string url, object dados, bool addAutorization = true)
        {
            // An HttpContent goes through untouched; anything else is turned into JSON, and null
            // becomes the JSON text "null".
            return PostAsync(url, dados as HttpContent ?? ConteudoJson(dados), addAutorization).Result;
        }

        public Task<Tuple<HttpStatusCode, string>> PostAsync(string url, HttpContent conteudo, bool addAutorization)
        {
            return Enviar(HttpMethod.Post, url, conteudo, addAutorization);
        }

        public Tuple<HttpStatusCode, string> Delete(string url, bool addAutorization = false)
        {
            return Enviar(HttpMethod.Delete, url, null, addAutorization).Result;
        }

        private static HttpContent ConteudoJson(object dados)
        {
            // A string is treated as JSON that is already serialized and sent unchanged; any other
            // object is serialized with Json.NET.
            return new StringContent(dados is string ? (string)dados : JsonConvert.SerializeObject(dados), Encoding.UTF8, "application/json");
        }

        private async Task<Tuple<HttpStatusCode, string>> Enviar(HttpMethod metodo, string url, HttpContent conteudo, bool addAutorization)
        {
            using (var requisicao = new HttpRequestMessage(metodo, url) { Content = conteudo })
            {
                // The token given to the constructor takes precedence over the login token; with
                // neither, or with addAutorization false, no Authorization header is sent.
                var token = _token ?? Program.DadosLogin?.token;
                if (addAutorization && !string.IsNullOrEmpty(token))
                    requisicao.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

                // ConfigureAwait(false) keeps the continuations off the caller's UI context, so
                // the .Result calls above do not deadlock when made on the UI thread.
                using (var resposta = await _client.SendAsync(requisicao).ConfigureAwait(false))
                {
                    var corpo = resposta.Content == null ? "" : await resposta.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return Tuple.Create(resposta.StatusCode, corpo);
                }
            }
        }
    }
}
