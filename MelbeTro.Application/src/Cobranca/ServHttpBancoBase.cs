/*
 * Sends one HTTP request to a bank's API and returns the response body as a string. Each call
 * builds its own handler, adds the configured client certificate if there is one, and accepts the
 * server only when TLS validation reports no errors. The token overload turns the token into an
 * Authorization header and then calls the header overload, which does the actual send. On any
 * failure the error is logged under "PixIntegracao" and rethrown as an ArgumentException that
 * wraps the original.
 */
using MelbeTro.Domain.Entities.Cobranca;
using MelbeTro.Domain.Entities.Cobranca.Configurar;
using MelbeTro.Domain.Interfaces.Application.Cobranca;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace MelbeTro.Application.Cobranca
{
    internal class ServHttpBancoBase : IServHttpBancoBase
    {
        /// <summary>
        /// Holds the current call's response, so the catch block can tell a transport failure
        /// (still null) from an error status sent back by the bank.
        /// </summary>
        private HttpResponseMessage _response;
        private readonly BancoServicoConfig config;

        /// <summary>
        /// Runs once, before the type is first used, and sets TLS 1.2 for the whole process through
        /// ServicePointManager.
        /// </summary>
        static ServHttpBancoBase()
        {
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
        }

        public ServHttpBancoBase(BancoServicoConfig config)
        {
            this.config = config ?? throw new ArgumentNullException(nameof(config));
        }

        /// <summary>
        /// Example: a token with TokenType "Bearer" and AccessToken "abc" gives the header
        /// "Authorization: Bearer abc". A null token sends no extra headers.
        /// </summary>
        public async Task<string> TransmitirMensagemBanco(HttpContent content,
            HttpMethod method,
            Uri url, TokenResponse token)
        {
            Dictionary<string, string> headers = null;
            if (token != null)
            {
                headers = new Dictionary<string, string>()
                {
                    { "Authorization", $"{token.TokenType} {token.AccessToken}" }
                };
            }
            return await TransmitirMensagemBanco(content, method, url, headers).ConfigureAwait(false);
        }

        public async Task<string> TransmitirMensagemBanco(HttpContent content,
            HttpMethod method,
            Uri url, Dictionary<string, string> headers = null)
        {
            // The handler and client are created and disposed within each call, so the certificate
            // and validation settings do not carry over to another call.
            using (var handler = new WebRequestHandler())
            {
                ConfigurarCertificado(handler, config);
                ConfigurarSsl(handler);

                // Reset before sending; otherwise a failure before any reply could be reported
                // with an earlier call's response.
                _response = null;
                try
                {
                    using (var client = new HttpClient(handler))
                    using (var request = CriarRequest(method, url, content, headers))
                    {
                        _response = await client.SendAsync(request).ConfigureAwait(false);
                        // Throws for any status outside 2xx. That lands in the catch with
                        // _response set, so the bank's error body is logged as "status - body".
                        _response.EnsureSuccessStatusCode();

                        var responseContent = await _response.Content.ReadAsStringAsync().ConfigureAwait(false);

                        // Runs inside the try, so a failure while saving the file is also reported
                        // as a bank-service failure.
                        SalvarArquivoRetorno(responseContent);

                        return responseContent;
                    }
                }
                catch (Exception ex)
                {
                    string message;
                    string logErro;
                    if (_response == null)
                    {
                        message = "Falha de comunicação ao executar serviço bancário";
                        logErro = ex.Message;
                    }
                    else
                    {
                        message = "Falha ao executar serviço bancário";
                        var erroResponse = await _response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        logErro = $"{(int)_response.StatusCode} - {erroResponse}";
                    }

                    Helpers.GerarLog.Escreverlog("PixIntegracao", logErro);

                    // Callers see only the generic message. The status and body go to the log, and
                    // the original exception is kept as InnerException.
                    throw new ArgumentException(message, ex);
                }
            }
        }

        protected virtual void ConfigurarCertificado(WebRequestHandler handler, BancoServicoConfig config)
        {
            if (config.Certificado == null)
            {
                return;
            }
            // Cleared first so the handler carries exactly one client certificate, the one from
            // the configuration.
            handler.ClientCertificates.Clear();
            handler.ClientCertificates.Add(MelbeTro.Domain.Services.AssinaturaXml.CertificadoDigital.ObterCertificado(config.Certificado));
        }

        protected virtual void ConfigurarSsl(WebRequestHandler handler)
        {
            handler.ServerCertificateValidationCallback = ObterCallbackValidacaoCertificado();
        }

        private System.Net.Security.RemoteCertificateValidationCallback ObterCallbackValidacaoCertificado()
        {
            return (sender, cert, chain, sslPolicyErrors) => sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        protected virtual HttpRequestMessage CriarRequest(HttpMethod method, Uri url, HttpContent content, Dictionary<string, string> headers)
        {
            var request = new HttpRequestMessage(method, url)
            {
                Content = content
            };

            if (headers != null)
            {
                foreach (var header in headers)
                {
                    // Adds headers without format checks, so values such as the Authorization
                    // string are sent exactly as built.
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            return request;
        }

        private void SalvarArquivoEnviado(string resposta)
        {
            if (!this.config.SalvarArquivoEnvioRetorno)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(this.config.DiretorioSalvarArquivo))
            {
                throw new InvalidOperationException("Informe um diretório válido.");
            }

            string nomeArquivo = $"{this.config.CodigoBanco}_{DateTime.Now:yyyy-MM-dd_HH-mm-ss-fff}.xml";
            Helpers.Utils.EscreverArquivo(System.IO.Path.Combine(this.config.DiretorioSalvarArquivo, "Enviados"), nomeArquivo, resposta);
        }

        private void SalvarArquivoRetorno(string resposta)
        {
            if (!this.config.SalvarArquivoEnvioRetorno)
            {
                return;
            }

            // If saving is on but no folder is set, this throws. Because it runs inside the send's
            // try block, the caller gets the wrapped ArgumentException instead.
            if (string.IsNullOrWhiteSpace(this.config.DiretorioSalvarArquivo))
            {
                throw new InvalidOperationException("Informe um diretório válido.");
            }

            // The name is the bank code plus the local time down to milliseconds, with a .xml
            // extension whatever the body format. Files go in a "Recebidos" subfolder.
            string nomeArquivo = $"{this.config.CodigoBanco}_{DateTime.Now:yyyy-MM-dd_HH-mm-ss-fff}.xml";
            Helpers.Utils.EscreverArquivo(System.IO.Path.Combine(this.config.DiretorioSalvarArquivo, "Recebidos"), nomeArquivo, resposta);
        }
    }
}
