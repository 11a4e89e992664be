/*
 * Looks up a product's tax data from a remote HTTP API and maps the JSON reply to ProdutoIBPTDTO.
 * Busca validates the required arguments and hands them to BuscarProdutoIBPT. That method builds a
 * GET query string, waits on the request synchronously and deserializes the body only on HTTP 200.
 */
using System;
using MelbeTro.Domain.DTO;
using MelbeTro.Helpers;
using System.Net.Http;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http.Headers;

namespace MelbeTro.Domain.Services.Impostos
{
    public class ImpostoIBPT
    {
        public static ProdutoIBPTDTO Busca(string token, string cnpj, string codigoNCM, string uf, string codigoInterno,
                          string descricao, string unidadeMedida, decimal valor, string gtin, int excessao = 0)
        {

            Guard.ParaNullOuEmBranco(token, "Token precisa ser preenchido!");
            Guard.ParaNullOuEmBranco(cnpj, "CNPJ é obrigatório");
            Guard.ParaNullOuEmBranco(codigoNCM, "Código NCM é obrigatório");
            Guard.ParaNullOuEmBranco(uf, "UF é obrigatório");
            Guard.ParaNullOuEmBranco(descricao, "Descrição é obrigatória");
            Guard.ParaNullOuEmBranco(unidadeMedida, "Unidade Medida é obrigatória");
            // codigoInterno and gtin are not validated; when they are null, they are sent as empty
            // values.
            Guard.ParaValorValido(valor, "Valor é obrigatório");
            
            return BuscarProdutoIBPT(token, cnpj, codigoNCM, uf, codigoInterno, descricao, unidadeMedida, valor, gtin, excessao);          

        }

        private static ProdutoIBPTDTO BuscarProdutoIBPT(string token, string cnpj, string codigoNCM, string uf, string codigoInterno,
                          string descricao, string unidadeMedida, decimal valor, string gtin, int excessao = 0)
        {
            using (HttpClient httpClient = new HttpClient())
            {
                // The decimal is formatted in the current culture and any comma is replaced by a
                // dot; for example, 12,50 under a comma-decimal culture becomes 12.50.
                var strValor = valor.ToString().Replace(",", ".");
                ProdutoIBPTDTO retorno = new ProdutoIBPTDTO();
                // Format index {9} puts excessao into the ex parameter. The free-text fields are
                // URI-escaped, while token, cnpj, codigoNCM and uf are inserted as given.
                string url = string.Format("https://apidoni.ibpt.org.br/api/v1/produtos?token={0}&cnpj={1}&codigo={2}&uf={3}&ex={9}&codigointerno={4}&descricao={5}&unidadeMedida={6}&valor={7}&gtin={8}", token, cnpj,
                      codigoNCM, uf, Uri.EscapeDataString(codigoInterno ?? string.Empty), Uri.EscapeDataString(descricao ?? string.Empty),
                      Uri.EscapeDataString(unidadeMedida ?? string.Empty), strValor, Uri.EscapeDataString(gtin ?? string.Empty), excessao);


                var httpRequestMessage = new HttpRequestMessage
                {
                    RequestUri = new Uri(url),
                    Method = HttpMethod.Get
                };

                httpRequestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));


                try
                {
                    // Reading Result blocks the calling thread until the response arrives.
                    var response = httpClient.SendAsync(httpRequestMessage);


                    // Any status other than 200 returns the empty DTO created above, not null.
                    if (response.Result.StatusCode == HttpStatusCode.OK)
                    {
                        retorno = JsonConvert.DeserializeObject<ProdutoIBPTDTO>(response.Result.Content.ReadAsStringAsync().Result);
                    }
                }
                catch (Exception)
                {
                    // Any exception, such as a network error or invalid JSON, also returns the DTO
                    // created above instead of propagating.
                    return retorno;
                }

                return retorno;
            }
        }
    }
}
