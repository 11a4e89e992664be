// Stand-in for the Payer agent, which drives a card terminal (a device), the routes PayerPagamentoAppService calls:
//   POST Client/Request   a payment or cancellation command; answered with the command itself, given an idPayer
//   GET  Client/Response  the outcome of the last command: never approved (statusTransaction REJECTED, with
//                         rejectionInfo), carrying the command as "request"
// Nothing is kept but the last command, in memory.
using System;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Stubs.Comum;

namespace PayerServer
{
    public class ServidorPayer : IDisposable
    {
        private readonly ServidorHttp _http;
        private JObject _ultimoComando = new JObject();

        /// <param name="prefixo">e.g. http://localhost:6060/</param>
        public ServidorPayer(string prefixo)
        {
            _http = new ServidorHttp(prefixo.EndsWith("/") ? prefixo : prefixo + "/", "application/json; charset=utf-8", Responder,
                ex => new JObject { ["message"] = ex.Message }.ToString(Formatting.None));
        }

        public void Iniciar()
        {
            _http.Iniciar();
        }

        public void Dispose()
        {
            _http.Dispose();
        }

        private int Responder(HttpListenerRequest requisicao, out string resposta)
        {
            var caminho = requisicao.Url.AbsolutePath.TrimEnd('/');
            if (requisicao.HttpMethod == "POST" && caminho.EndsWith("/Client/Request", StringComparison.OrdinalIgnoreCase))
            {
                var comando = JObject.Parse(ServidorHttp.LerCorpo(requisicao));
                if (string.IsNullOrEmpty((string)comando["idPayer"]))
                    comando["idPayer"] = Guid.NewGuid().ToString();
                _ultimoComando = comando;
                resposta = comando.ToString(Formatting.None);
                return 200;
            }
            if (requisicao.HttpMethod == "GET" && caminho.EndsWith("/Client/Response", StringComparison.OrdinalIgnoreCase))
            {
                var comando = _ultimoComando;
                resposta = new JObject
                {
                    ["request"] = comando,
                    ["idPayer"] = comando["idPayer"],
                    ["operationType"] = comando["command"],
                    ["value"] = comando["value"] ?? 0,
                    ["paymentType"] = comando["paymentType"],
                    ["paymentMethod"] = comando["paymentMethod"],
                    ["installments"] = comando["installments"],
                    ["transactionDateTime"] = DateTime.Now.ToString("s"),
                    ["statusTransaction"] = "REJECTED",
                    ["rejectionInfo"] = new JObject { ["rejectionCode"] = 5, ["rejectionMessage"] = "Transação não autorizada (terminal simulado)" }
                }.ToString(Formatting.None);
                return 200;
            }
            resposta = new JObject { ["message"] = "Rota desconhecida: " + requisicao.HttpMethod + " " + caminho }.ToString(Formatting.None);
            return 404;
        }
    }
}
