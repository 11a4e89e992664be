/*
 * Implements the PIX charge strategy for bank code "041". Configurar must run first: it stores the
 * bank config and creates the HTTP helper that the other methods use. Each operation first gets
 * the cached OAuth token and then builds its URL from the config's PIX paths. It then sends the
 * request through ServHttpBancoBase and deserializes the JSON reply.
 */
using Newtonsoft.Json;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities.Cobranca;
using MelbeTro.Domain.Entities.Cobranca.Configurar;
using MelbeTro.Domain.Entities.Cobranca.Enderecador.Pix;
using MelbeTro.Domain.Interfaces.Application.Cobranca;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace MelbeTro.Application.Cobranca.Bancos
{
    public class BanrisulPixService : IServicoPixStrategy
    {
        private ServHttpBancoBase _servHttpBancoBase;
        private readonly IOAuth2Service _oauth;
        private readonly IPixProvider _provider;
        private BancoServicoConfig _config;
        /// <summary>
        /// Identifies the bank this strategy serves, matching the CodigoBanco part of the token
        /// cache key.
        /// </summary>
        public string CodigoBanco => "041";



        public BanrisulPixService(IOAuth2Service oauth, IPixProvider provider)
        {
            _oauth = oauth;
            _provider = provider;
        }

        /// <summary>
        /// Calling this again replaces both the config and the HTTP helper, so all later calls on
        /// the instance use the new bank settings.
        /// </summary>
        public void Configurar(BancoServicoConfig config)
        {            
            _config = config;
            _servHttpBancoBase = new ServHttpBancoBase(_config);
        }

        public async Task<CobrancaPix> GerarPixAsync(CobrancaPixCommand cob)
        {
            if (_config == null)
                throw new Exception("Serviço Banrisul não configurado.");

            // The token comes from the shared cache, so repeated calls for the same config
            // normally skip the token request.
            var token = await _oauth.ObterTokenAsync(_config).ConfigureAwait(false);

            var cobr = _provider.GerarCobrancaPix(cob,_config);

            // Null properties of the provider-built charge are left out of the JSON instead of
            // being sent as explicit nulls.
            var content = new StringContent(JsonConvert.SerializeObject(cobr, new JsonSerializerSettings  { NullValueHandling = NullValueHandling.Ignore }), Encoding.UTF8, "application/json");
            var url = new Uri(_config.BuildUrl(_config.GetPix().CobrancaPath));

            var res =   await _servHttpBancoBase.TransmitirMensagemBanco(content, HttpMethod.Post, url, token).ConfigureAwait(false);

            return JsonConvert.DeserializeObject<CobrancaPix>(res);
        }

        public async Task<ConsultaCobrancaPix> ConsultarPixAsync(string txid)
        {
            if (_config == null)
                throw new Exception("Serviço Banrisul não configurado.");

            var token = await _oauth.ObterTokenAsync(_config).ConfigureAwait(false);

            // The txid is appended after a "/" exactly as given, with no URL encoding.
            var url = new Uri(_config.BuildUrl(_config.GetPix().ConsultaCobrancaPath + "/" + txid));

            var res = await _servHttpBancoBase.TransmitirMensagemBanco(null, HttpMethod.Get, url, token).ConfigureAwait(false);

            return JsonConvert.DeserializeObject<ConsultaCobrancaPix>(res);
        }

        public async Task<ConsultaCobrancaPix> CancelarPixAsync(string txid)
        {
            if (_config == null)
                throw new Exception("Serviço Banrisul não configurado.");

            var token = await _oauth.ObterTokenAsync(_config).ConfigureAwait(false);

            // Cancelling is done by PATCHing the charge's status, and the reply is read as the
            // same type a query returns.
            var body = new
            {
                status = "REMOVIDA_PELO_USUARIO_RECEBEDOR"
            };

            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

            var url = new Uri(_config.BuildUrl(_config.GetPix().CancelamentoPath + "/" + txid));

            var res = await _servHttpBancoBase.TransmitirMensagemBanco(content, new HttpMethod("PATCH"), url, token).ConfigureAwait(false);

            return JsonConvert.DeserializeObject<ConsultaCobrancaPix>(res);
        }

        /// <summary>
        /// Since the method is not async, the exception is thrown at the call itself rather than
        /// through the returned Task.
        /// </summary>
        public Task DevolverPixAsync()
        {
            throw new NotSupportedException();
        }
    }
}
