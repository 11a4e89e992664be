/*
 * Maps a nested JSON configuration. The "pix" key holds a "pixhomo" block and a "pixprod" block,
 * and each is read into a PixEnvironment made of a base URL and several path strings. The mapping
 * uses the JsonProperty key names rather than the C# property names.
 */
using Newtonsoft.Json;

namespace MelbeTro.Domain.Entities.Cobranca.Enderecador
{
    public class ConfigServ
    {
        [JsonProperty("pix")]
        public UrlPix Pix { get; set; }
    }

    public class UrlPix
    {
        [JsonProperty("pixhomo")]
        public PixEnvironment Homologacao { get; set; }
        [JsonProperty("pixprod")]
        public PixEnvironment Producao { get; set; }
    }


    public class PixEnvironment
    {
        /// <summary>
        /// All six values are plain strings, and any key missing from the JSON leaves its property
        /// null.
        /// </summary>
        [JsonProperty("baseUrl")]
        public string BaseUrl { get; set; }

        [JsonProperty("tokenPath")]
        public string TokenPath { get; set; }

        [JsonProperty("cobrancaPath")]
        public string CobrancaPath { get; set; }

        [JsonProperty("cancelamentoPath")]
        public string CancelamentoPath { get; set; }

        [JsonProperty("consultaCobrancaPath")]
        public string ConsultaCobrancaPath { get; set; }

        [JsonProperty("pixDevolucaoPath")]
        public string PixDevolucaoPath { get; set; }
    }


}
