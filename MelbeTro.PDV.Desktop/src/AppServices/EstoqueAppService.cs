/*
 * Queries stock data from the remote API rooted at Program.ApiMelbeTro. Each method builds a GET
 * URL, sends it through a new Http instance and checks the status code in the first tuple item.
 * Where both an EAN barcode and a product id are accepted, the URL looks up by barcode whenever
 * one is given. Five methods throw an Exception whose message is the status code name on a non-OK
 * response. BuscarEstoqueProdutoUnicoApi instead returns null, and it skips the call entirely when
 * offline. Results are the raw response body, except the grade check, which returns a bool.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.Util;
using System;
using System.Net;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class EstoqueAppService
    {     
        /// <summary>
        /// Realiza chamada da API pelo modo de cream
        /// </summary>
        /// <param name="codigoProduto">Id do Produto</param>
        public string ConsultarEstoqueApi(long codigoProduto, string codigoEan = null)
        {
            Http http = new Http();
            string http_url;

            // A non-empty EAN takes precedence: codigoProduto is then left out of the URL and
            // tipoLista is 6 instead of 5.
            if (!string.IsNullOrEmpty(codigoEan))
            {
                // The EAN is concatenated without URL escaping.
                http_url = Program.ApiMelbeTro + "Estoque/Listar?produtoCodigo=&filtro=&grupoCodigo=&marcaCodigo=&nroRegistros=100&ordem=%2Bpro_codigo&pagina=1&produtoCodigoEan=" + codigoEan + "&subGrupoCodigo=&tipoLista=6";
            }
            else
            {
                http_url = string.Format("{0}Estoque/Listar?produtoCodigo={1}&filtro=&grupoCodigo=&marcaCodigo=&nroRegistros=100&ordem=%2Bpro_codigo&pagina=1&produtoCodigoEan=&subGrupoCodigo=&tipoLista=5", Program.ApiMelbeTro, codigoProduto);
            }

            var response = http.Get(http_url, true);
            // A non-OK status is turned into an Exception carrying only the status name, for
            // example "NotFound"; the response body is dropped.
            if (response.Item1 == HttpStatusCode.OK)
                return response.Item2;
            else
                throw new Exception(response.Item1.ToString());
        }

        /// <summary>
        /// Realiza a consulta do estoque de grades de um produto
        /// </summary>
        public string ConsultarEstoqueGradesApi(long codigoProduto, long? codigoProdutoGrade = null, string codigoEan = null)
        {
            Http http = new Http();
            string http_url;

            // string.Format renders null arguments as empty text, so a missing grade id or EAN
            // becomes an empty query parameter, for example produtoGradeId=.
            http_url = string.Format("{0}Estoque/ListarEstoqueGradesProdutos?produtoId={1}&produtoGradeId={2}&produtoCodigoEan={3}", Program.ApiMelbeTro, codigoProduto, codigoProdutoGrade, codigoEan);

            var response = http.Get(http_url, true);
            if (response.Item1 == HttpStatusCode.OK)
                return response.Item2;
            else
                throw new Exception(response.Item1.ToString());
        }

        /// <summary>
        /// Realiza consulta do estoque do produto
        /// </summary>
        /// <param name="codigoProduto">Codigo do Produto</param>
        /// <returns>Objeto Json de Estoque</returns>
        public string BuscarEstoqueProdutoApi(long codigoProduto)
        {
            Http http = new Http();            

            string http_url = string.Format("{0}Estoque/ConsultarEstoque?codigoProduto={1}", Program.ApiMelbeTro, codigoProduto);
            
            var response = http.Get(http_url, true);
            if (response.Item1 == HttpStatusCode.OK)
                return response.Item2;
            else
                throw new Exception(response.Item1.ToString());
        }

        /// <summary>
        /// Realiza consulta do estoque do produto única
        /// </summary>
        /// <param name="codigoProduto">Codigo do Produto</param>
        /// <param name="codigoGrade">Codigo da Grade</param>
        /// <returns>Objeto Json de Estoque</returns>
        public string BuscarEstoqueProdutoUnicoApi(long codigoProduto, long codigoGrade)
        {
            // The request is made only when a connection is detected and Program.connectionApi is
            // set; otherwise null is returned, so callers must handle null in both cases.
            if (Internet.Conectado() && Program.connectionApi)
            {
                Http http = new Http();                

                string http_url = string.Format("{0}Estoque/BuscaEstoqueProduto?codigoProduto={1}&codigoGrade={2}", Program.ApiMelbeTro, codigoProduto, codigoGrade);

                var response = http.Get(http_url, true);
                // Unlike the other methods here, a non-OK status yields null instead of an
                // exception.
                if (response.Item1 == HttpStatusCode.OK)
                    return response.Item2;
                else
                    return null;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Verifica se tem a grade do produto
        /// </summary>
        /// <param name="codigoProduto">Código do Produto</param>
        /// <returns>bool con se possui ou não grade</returns>
        public bool VerificaGradeProdutoApi(long? codigoProduto = null, string codigoEan = null)
        {
            Http http = new Http();

            string http_url;

            // Both branches build the same URL; a null codigoProduto or codigoEan is formatted as
            // an empty value.
            if (!string.IsNullOrEmpty(codigoEan))
            {
                http_url = string.Format("{0}Estoque/VerificaGradeProdutoApi?produtoCodigo={1}&produtoCodigoEan={2}", Program.ApiMelbeTro, codigoProduto, codigoEan);
            }
            else
            {
                http_url = string.Format("{0}Estoque/VerificaGradeProdutoApi?produtoCodigo={1}&produtoCodigoEan={2}", Program.ApiMelbeTro, codigoProduto, codigoEan);
            }

            var response = http.Get(http_url, true);
            if (response.Item1 == HttpStatusCode.OK)
            {
                // The comparison is exact and case-sensitive: only the body true gives true, while
                // a body such as True or "true" with quotes gives false.
                if (response.Item2 == "true")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
                throw new Exception(response.Item1.ToString());           
        }

        /// <summary>
        /// Realiza consulta do estoque do produto
        /// </summary>
        /// <param name="codigoProduto">Codigo do Produto</param>
        /// <returns>Objeto Json de Estoque</returns>
        public string ConsultarEstoqueGradesPDV(long codigoProduto, string codigoEan = null)
        {
            Http http = new Http();

            // Trimming first means a whitespace-only EAN counts as absent, and the id-based lookup
            // is used instead.
            codigoEan = codigoEan?.Trim();

            string http_url;

            if (!string.IsNullOrEmpty(codigoEan))
            {
                // EscapeDataString percent-encodes the barcode so that characters such as & or
                // spaces cannot break the query string; produtoId is left empty.
                http_url = $"{Program.ApiMelbeTro}Estoque/ListarEstoquesPDV?tipoLista=6&produtoId=&produtoCodigoEan=" + Uri.EscapeDataString(codigoEan);
            }
            else
            {
                // With no EAN, the product id drives the lookup with tipoLista=5.
                http_url = string.Format("{0}Estoque/ListarEstoquesPDV?tipoLista=5&produtoId={1}", Program.ApiMelbeTro, codigoProduto);
            }

            var response = http.Get(http_url, true);
            if (response.Item1 == HttpStatusCode.OK)
                return response.Item2;
            else
                throw new Exception(response.Item1.ToString());            
        }
    }
}
