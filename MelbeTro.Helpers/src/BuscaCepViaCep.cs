using System;
using System.Configuration;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace MelbeTro.Helpers
{
    /// <summary>
    /// Address of a CEP as the ViaCEP web service returns it (GET &lt;base&gt;/&lt;8 digits&gt;/json/). An unknown CEP comes
    /// back with no cep.
    /// </summary>
    public class EnderecoViaCep
    {
        public string cep { get; set; }
        public string logradouro { get; set; }
        public string bairro { get; set; }
        public string localidade { get; set; }
        public string uf { get; set; }
        public string ibge { get; set; }
    }

    /// <summary>
    /// CEP look-up on ViaCEP. The base address is the appSetting "ViaCep.UrlBase" (default https://viacep.com.br/ws).
    /// Returns null when the CEP is not 8 digits or the service does not answer.
    /// </summary>
    public static class BuscaCepViaCep
    {
        public static EnderecoViaCep ConsultarCEP(string cep)
        {
            string digitos = TextoHelper.RetornaNumeros(cep);
            if (digitos == null || digitos.Length != 8)
            {
                return null;
            }

            string urlBase = ConfigurationManager.AppSettings["ViaCep.UrlBase"] ?? "https://viacep.com.br/ws";
            try
            {
                using (var cliente = new WebClient { Encoding = Encoding.UTF8 })
                {
                    return JsonConvert.DeserializeObject<EnderecoViaCep>(cliente.DownloadString(urlBase.TrimEnd('/') + "/" + digitos + "/json/"));
                }
            }
            catch (WebException)
            {
                return null;
            }
        }
    }
}
