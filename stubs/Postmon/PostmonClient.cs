// Stand-in for the Postmon client library (Postmon.PostmonClient, Postmon.Endereco): looks a CEP up on the Postmon web
// service (GET <base>/cep/<digits>, JSON reply) and returns the address, or null when the CEP is unknown or the service
// does not answer. The base address is the appSetting "Postmon.UrlBase" (default http://api.postmon.com.br/v1).
using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Postmon
{
    public static class PostmonClient
    {
        public static Endereco ConsultarCEP(string cep)
        {
            string digitos = new string((cep ?? string.Empty).Where(char.IsDigit).ToArray());
            if (digitos.Length != 8)
            {
                return null;
            }

            string urlBase = ConfigurationManager.AppSettings["Postmon.UrlBase"] ?? "http://api.postmon.com.br/v1";
            string resposta;
            try
            {
                using (var cliente = new WebClient { Encoding = Encoding.UTF8 })
                {
                    resposta = cliente.DownloadString(urlBase.TrimEnd('/') + "/cep/" + digitos);
                }
            }
            catch (WebException)
            {
                return null;
            }

            if (string.IsNullOrWhiteSpace(resposta))
            {
                return null;
            }

            JObject json = JObject.Parse(resposta);
            JObject cidadeInfo = json["cidade_info"] as JObject;
            int codigoIbge;
            int.TryParse((string)cidadeInfo?["codigo_ibge"], out codigoIbge);

            return new Endereco
            {
                CEP = (string)json["cep"] ?? digitos,
                Logradouro = (string)json["logradouro"],
                Bairro = (string)json["bairro"],
                Cidade = new Cidade
                {
                    Nome = (string)json["cidade"],
                    CodigoIBGE = codigoIbge,
                    Estado = new Estado { Sigla = (string)json["estado"] }
                }
            };
        }
    }

    public class Endereco
    {
        public string CEP { get; set; }
        public string Logradouro { get; set; }
        public string Bairro { get; set; }
        public Cidade Cidade { get; set; }
    }

    public class Cidade
    {
        public string Nome { get; set; }
        public int CodigoIBGE { get; set; }
        public Estado Estado { get; set; }
    }

    public class Estado
    {
        public string Sigla { get; set; }
    }
}
