using Newtonsoft.Json;

namespace MelbeTro.Domain.Entities.Cobranca
{
    /// <summary>
    /// Resposta do servidor OAuth2 do banco (client credentials); ExpiresIn em segundos.
    /// </summary>
    public class TokenResponse
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        [JsonProperty("scope")]
        public string Scope { get; set; }
    }
}
