/*
 * Sends requests to the gestor API with a cached login token. Get and Post prefix the route with
 * Program.ApiGestor and go through EfetuarRequisicao, which gets a token from ObterToken and
 * retries once with a new token after a 401. The token and its expiry are static fields on
 * Program, so every instance and call shares them.
 */
using Newtonsoft.Json;
using MelbeTro.PDV.Desktop.Util;
using System;
using System.Net;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class ApiGestorAppService
    {
        public Tuple<HttpStatusCode, string> Get(string rota)
        {
            return EfetuarRequisicao(token =>
                new Http(token).Get(Program.ApiGestor + rota, true)
            );
        }


        public Tuple<HttpStatusCode, string> Post(string rota, object dados)
        {
            return EfetuarRequisicao(token =>
                new Http(token).Post(Program.ApiGestor + rota, dados, true)
            );
        }

        /// <summary>
        /// If getting the token fails, that failure response is returned instead of running the
        /// request. There is only one retry: a second 401 is passed back to the caller as it is.
        /// </summary>
        private Tuple<HttpStatusCode, string> EfetuarRequisicao(Func<string, Tuple<HttpStatusCode, string>> requisicao)
        {
            var token = ObterToken();
            if (token.Item1 != HttpStatusCode.OK)
                return token;

            var retorno = requisicao(token.Item2);
            if (retorno.Item1 == HttpStatusCode.Unauthorized)
            {
                Program.TokenApiGestor = null; // Como está não autorizado, remove o token
                token = ObterToken();
                if (token.Item1 != HttpStatusCode.OK)
                    return token;

                retorno = requisicao(token.Item2);
            }

            return retorno;
        }

        /// <summary>
        /// The cached token is reused until its expiry time has passed. Otherwise the company and
        /// local codes are posted to Local/GerarTokenLogin, and any non-OK response is returned
        /// unchanged.
        /// </summary>
        private Tuple<HttpStatusCode, string> ObterToken()
        {
            if (!string.IsNullOrEmpty(Program.TokenApiGestor) && Program.TokenApiGestorExpiraEm > DateTime.Now)
                return Tuple.Create(HttpStatusCode.OK, Program.TokenApiGestor);



            Http http = new Http();
            var response = http.Post(Program.ApiGestor + "Local/GerarTokenLogin", new { CodigoEmpresa = Program.CodigoEmpresa, CodigoLocal = Program.CodigoLocal }, true);
            if (response.Item1 != HttpStatusCode.OK)
                return response;

            string token = response.Item2.Trim();
            // A response that starts with a quote is treated as a JSON string, so deserializing it
            // also undoes any escaping.
            if (token.StartsWith("\""))
                token = JsonConvert.DeserializeObject<string>(token); // Pega o token retornado sem as aspas que ele possa ter

            Program.TokenApiGestor = token;
            Program.TokenApiGestorExpiraEm = DateTime.Now.AddHours(5).AddMinutes(50); // Expira em aproximadamente 6 horas

            return Tuple.Create(HttpStatusCode.OK, token);
        }
    }
}
