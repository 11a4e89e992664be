/*
 * Gets OAuth2 access tokens for a bank by the client-credentials flow and caches them in memory so
 * that each bank, environment and client pair reuses one token until shortly before it expires.
 * ObterTokenAsync builds the cache key and hands the HTTP request to OAuthTokenCache as a factory.
 * The cache calls that factory only on a miss, and only while holding a per-key semaphore. As a
 * result, parallel callers for the same key wait for a single request and then read its stored
 * result. Failed requests throw inside the factory, so nothing is stored and the next call tries
 * again.
 */
using Newtonsoft.Json;
using MelbeTro.Domain.Entities.Cobranca;
using MelbeTro.Domain.Entities.Cobranca.Configurar;
using MelbeTro.Domain.Entities.Cobranca.Enderecador;
using MelbeTro.Domain.Entities.Cobranca.Enderecador.Pix;
using MelbeTro.Domain.Interfaces.Application.Cobranca;
using MelbeTro.Domain.Services.AssinaturaXml;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace MelbeTro.Application.Cobranca.Auth
{
    /// <summary>
    /// Serviço responsavel pela geração do token JWT do banco
    /// </summary>
    public class OAuth2Service : IOAuth2Service
    {
        private readonly OAuthTokenCache _cache;

        public OAuth2Service(OAuthTokenCache cache)
        {
            _cache = cache;
        }

        /// <summary>
        /// Metodo de comunicação com a API do banco para a geração do token
        /// </summary>
        public async Task<TokenResponse> ObterTokenAsync( BancoServicoConfig config, CancellationToken ct = default)
        {
            // This assignment is process-wide: it replaces the enabled protocol set for every
            // ServicePointManager connection, not just this request.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            PixEnvironment env = config.GetPix();            

            // chave de cache específica do banco
            string key = $"{config.CodigoBanco}:{config.Ambiente}:{config.OAuth.ClientId}";

            // RETORNA O MESMO TOKEN PARA O MESMO BANCO/AMBIENTE/CLIENT
            return await _cache.GetOrCreateAsync(key, async () =>
            {
                // A new handler and client are created and disposed per token request, but this
                // code runs only on a cache miss.
                using (var handler = new WebRequestHandler())
                {
                    if (config.Certificado != null)
                    {
                        handler.ClientCertificates.Clear();
                        // The certificate attached to the handler is offered to the bank's server
                        // during the TLS handshake when it asks for one.
                        handler.ClientCertificates.Add(CertificadoDigital.ObterCertificado(config.Certificado));
                    }

                    using (var client = new HttpClient(handler))
                    {                        
                        // Standard relative Uri resolution applies: a TokenPath starting with "/"
                        // replaces any path in BaseUrl, and a BaseUrl whose last segment has no
                        // trailing slash loses that segment.
                        var url = new Uri(new Uri(env.BaseUrl), env.TokenPath);

                        using (var request = new HttpRequestMessage(HttpMethod.Post, url))
                        {
                            // Basic Auth
                            var credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{config.OAuth.ClientId}:{config.OAuth.ClientSecret}"));
                            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", credentials);
                            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                            // The form body always carries grant_type=client_credentials; scope is
                            // added only when the configured value is not blank.
                            var form = new Dictionary<string, string>
                            {
                                {"grant_type", "client_credentials" }
                            };

                            if (!string.IsNullOrWhiteSpace(config.OAuth.Scope))
                                form["scope"] = config.OAuth.Scope;

                            request.Content = new FormUrlEncodedContent(form);

                            HttpResponseMessage response = await client.SendAsync(request, ct);

                            string body = await response.Content.ReadAsStringAsync();

                            // The status and body are logged under "PixIntegracao" before
                            // throwing, so the bank's error text survives even if the exception is
                            // swallowed upstream.
                            if (!response.IsSuccessStatusCode)
                            {
                                var logExecucaoEnvio = $"{(int)response.StatusCode} - {body}";
                                Helpers.GerarLog.Escreverlog("PixIntegracao", logExecucaoEnvio);

                                throw new Exception($"Erro token Banco: {(int)response.StatusCode} - {body}");
                            }

                            TokenResponse token = JsonConvert.DeserializeObject<TokenResponse>(body);

                            // A null body deserialization or a response without an access token is
                            // rejected here, so an unusable token never reaches the cache.
                            if (token?.AccessToken == null)
                                throw new Exception("Token inválido");

                            return token;
                        }
                    }
                }
            });
        }        
    }

    /// <summary>
    /// Responsavel pelo gerenciamento do cache do token do OAuth, irá garantir que não irá ser enviado diversas requisições de token quando estiver em processamento paralelo
    /// </summary>
    public class OAuthTokenCache
    {
        // token em memória
        private readonly ConcurrentDictionary<string, Entry> _cache = new ConcurrentDictionary<string, Entry>();

        // evita múltiplas requisições simultâneas de token
        private readonly ConcurrentDictionary<string, SemaphoreSlim> _locks = new ConcurrentDictionary<string, SemaphoreSlim>();

        /// <summary>
        /// Returns a token only while its entry is unexpired; expired entries stay in the
        /// dictionary until Set overwrites them.
        /// </summary>
        public bool TryGet(string key, out TokenResponse token)
        {
            token = null;

            if (_cache.TryGetValue(key, out var entry) && entry.ExpiraEm > DateTime.UtcNow)
            {
                token = entry.Token;
                return true;
            }

            return false;
        }

        public async Task<TokenResponse> GetOrCreateAsync(
            string key,
            Func<Task<TokenResponse>> factory)
        {
            if (TryGet(key, out var token))
                return token;

            // Each key gets one semaphore, created on first use and kept for later calls.
            var semaphore = _locks.GetOrAdd(key, _ => new SemaphoreSlim(1, 1));

            await semaphore.WaitAsync();

            try
            {
                // double-check (muito importante)
                if (TryGet(key, out token))
                    return token;

                // Running the factory inside the lock means only one request per key is in flight;
                // if it throws, finally still releases the semaphore and the cache is left
                // unchanged.
                token = await factory();

                if (token == null)
                    throw new Exception("Token não pode ser nulo.");

                Set(key, token);

                return token;
            }
            finally
            {
                semaphore.Release();
            }
        }

        public void Set(string key, TokenResponse token)
        {
            // Expiry is pulled 60 seconds ahead of the token's lifetime, with a floor of 60
            // seconds. For example, ExpiresIn 3600 gives 3540 s, and ExpiresIn 90 gives max(30,
            // 60) = 60 s.
            var expiraEm = DateTime.UtcNow.AddSeconds(Math.Max(token.ExpiresIn - 60, 60));

            _cache[key] = new Entry
            {
                Token = token,
                ExpiraEm = expiraEm
            };
        }

        /// <summary>
        /// Pairs a token with its absolute UTC expiry so TryGet can check validity without
        /// recomputing from ExpiresIn.
        /// </summary>
        private class Entry
        {
            public TokenResponse Token { get; set; }
            public DateTime ExpiraEm { get; set; }
        }
    }
}
