/*
 * Drives card, cash and Pix payments and cancellations through a local HTTP payment client, and
 * records approved results in the local database. A request is posted with a command, then the
 * client's response endpoint is read, either once or polled every 1.5 seconds while the status is
 * pending. Approved payments become IntegraPagto rows through Incluir, and approved cancellations
 * mark the stored row as Cancelled. The Retorna* helpers turn the client's status and type strings
 * into the local enums used for those rows. All HTTP calls go through EfetuarRequisicao, which
 * blocks until a reply arrives and turns failures into a status code and text instead of throwing.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.PDV.Desktop.DTO.Payer;
using System;
using System.Dynamic;
using System.Net.Http;
using System.Web.Script.Serialization;
using System.Linq;
using MelbeTro.Data.Local.Enum;

namespace MelbeTro.PDV.Desktop.AppServices
{
    public class PayerPagamentoAppService
    {
        /// <summary>
        /// One repository instance per service object, shared by Incluir and CancelarPagamento for
        /// inserts, lookups and edits.
        /// </summary>
        private RepositorioBase<IntegraPagto> _repositorioIntegraPagto = new RepositorioBase<IntegraPagto>(new BancoDados());
        public PayerRequest EfetuarPagamento(dynamic dados)
        {
            // dados must be a JSON string here, since it is handed to JavaScriptSerializer's
            // string overload. The command is then forced to "payment", whatever the caller sent.
            var result = new JavaScriptSerializer().Deserialize<PayerRequest>(dados);
            result.command = "payment";

            // Round-tripping through Newtonsoft into an ExpandoObject turns the typed request into
            // a plain property bag, which Post serializes again as the JSON body.
            dynamic body = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(result), typeof(ExpandoObject));

            var response = Post("http://localhost:6060/Client/Request", body);
            // Only Forbidden is turned into an exception. Any other status, including the 500 that
            // EfetuarRequisicao builds on failure, falls through to deserializing the body.
            if (response.Item1 == System.Net.HttpStatusCode.Forbidden)
            {
                throw new Exception("Acesso negado ao serviço de pagamento. Verifique o Login do Terminal Payer.");
            }

            return new JavaScriptSerializer().Deserialize<PayerRequest>(response.Item2);
        }

        public PayerRequest EfetuarCancelamento(string idPayer)
        {
            // Same property-bag conversion as in EfetuarPagamento, with only the command
            // "cancellment" and the idPayer set.
            var body = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(new PayerRequest() { command = "cancellment", idPayer = idPayer }), typeof(ExpandoObject));

            var response = Post("http://localhost:6060/Client/Request", body);

            return new JavaScriptSerializer().Deserialize<PayerRequest>(response.Item2);
        }

        /// <summary>
        /// Reads the client's latest response once. When the status is APPROVED, in any letter
        /// case, the stored payment is marked cancelled and its local Id is copied into the
        /// returned response.
        /// </summary>
        public PayerResponse ConsultarCancelamento()
        {
            var response = Get("http://localhost:6060/Client/Response");

            var consultarCancelamento = new JavaScriptSerializer().Deserialize<PayerResponse>(response.Item2);

            if (consultarCancelamento.statusTransaction != null && consultarCancelamento.statusTransaction.ToUpper().Equals("APPROVED"))
            {
                var cancelarPagamento = CancelarPagamento(consultarCancelamento);
                consultarCancelamento.Id = cancelarPagamento.Id;
            }
            return consultarCancelamento;
        }

        /// <summary>
        /// Reads the client's latest response once. If it is APPROVED, the payment is saved through
        /// Incluir, and the new row's Id is placed on the response so callers can link to it.
        /// </summary>
        public PayerResponse ConsultarPagamento()
        {
            var response = Get("http://localhost:6060/Client/Response");

            var consultarResponse = new JavaScriptSerializer().Deserialize<PayerResponse>(response.Item2);

            if (consultarResponse.statusTransaction != null && consultarResponse.statusTransaction.ToUpper().Equals("APPROVED"))
            {
                var incluirIntegracao = Incluir(consultarResponse);
                consultarResponse.Id = incluirIntegracao.Id;
            }

            return consultarResponse;
        }

        public PayerResponse ThreadConsultarPagamento()
        {
            var consultar = ConsultarPagamento();
            // Polls every 1.5 seconds while the status is PENDING, with no upper limit on
            // attempts. Each pass goes through ConsultarPagamento, so an approval found while
            // polling is saved at that point.
            while (consultar.statusTransaction != null && consultar.statusTransaction.ToUpper().Equals("PENDING"))
            {
                System.Threading.Thread.Sleep(1500);
                consultar = ConsultarPagamento();
                if (consultar.statusTransaction != "PENDING")
                    return consultar;
            }
            return consultar;
        }

        public IntegraPagto Incluir(PayerResponse dados)
        {
            // Installments parse to 0 when missing or empty, and int.Parse throws on any other
            // non-numeric text. imp_json keeps the whole response as JSON alongside the mapped
            // columns.
            var integraPayer = new IntegraPagto()
            {
                imp_idintegracao = dados.idPayer,
                imp_datainclusao = DateTime.Now,
                imp_tipopgto = (int)RetornaTipoPagamento(dados.paymentType),
                imp_metodopgto = (int)RetornaMetodoPagamento(dados.paymentMethod),
                imp_submetodopgto = (int?)RetornaSubMetodoPagamento(dados.paymentMethodSubType),
                imp_statuspgto = (int)RetornaStatusPagamento(dados.statusTransaction),
                imp_adquirinte = dados.acquirer,
                imp_bandeiracartao = dados.flag,
                imp_autorizacaonsu = dados.authorizerUsn,
                imp_autorizacao = dados.authorizerId,
                imp_valor = dados.value,
                imp_qtdeparcelas = !string.IsNullOrEmpty(dados.installments) ? int.Parse(dados.installments) : 0,
                imp_json = JsonConvert.SerializeObject(dados),
                imp_cnpjadquirente = dados.acquirerCNPJ,
            };
            
            // The acquirer lookup runs only when a CNPJ or an acquirer name is present. If no
            // match is found, adq_id stays null through the null-conditional.
            if (!string.IsNullOrEmpty(integraPayer.imp_cnpjadquirente) ||
                !string.IsNullOrEmpty(integraPayer.imp_adquirinte))
            {
                var adquirenteCartaoAppService = new AdquirenteCartaoAppService();
                var adquirente = adquirenteCartaoAppService
                    .Buscar(integraPayer.imp_adquirinte, integraPayer.imp_cnpjadquirente);

                integraPayer.adq_id = adquirente?.adq_id;
            }

            return _repositorioIntegraPagto.Incluir(integraPayer);
        }

        public IntegraPagto CancelarPagamento(PayerResponse dados)
        {
            // The first lookup uses the response's idPayer and inserts it if missing. The row that
            // gets edited is then found by the idPayer of the nested request.
            var integracao = _repositorioIntegraPagto.Buscar(i => i.imp_idintegracao == dados.idPayer);

            if (integracao == null)
                Incluir(dados);

            var integracaoCancel = _repositorioIntegraPagto.Buscar(i => i.imp_idintegracao == dados.request.idPayer);
            integracaoCancel.imp_statuspgto = (int)StatusPagamento.Cancelled;
            return _repositorioIntegraPagto.Editar(integracaoCancel);
        }

        /// <summary>
        /// Matches by substring on the lowercased name, and the first match wins. For example,
        /// "CREDIT_CARD" gives CreditPayment. name must not be null, or ToLower throws.
        /// </summary>
        public static TipoPagamento RetornaTipoPagamento(string name)
        {
            if (name.ToLower().Contains("cash"))
                return TipoPagamento.CashPayment;
            if (name.ToLower().Contains("credit"))
                return TipoPagamento.CreditPayment;
            if (name.ToLower().Contains("debit"))
                return TipoPagamento.DebitPayment;
            return TipoPagamento.Void;
        }

        public static MetodoPagamento RetornaMetodoPagamento(string name)
        {
            if (name.ToLower().Contains("card"))
                return MetodoPagamento.Card;
            if (name.ToLower().Contains("cash"))
                return MetodoPagamento.Cash;
            // Must stay ahead of the "pix" and "link" checks. "PIX_LINK" lowercases to "pix_link",
            // which also contains "pix", so checking "pix" first would return Pix.
            if (name.ToLower().Contains("pix_link"))
                return MetodoPagamento.PixLink;
            if (name.ToLower().Contains("pix"))
                return MetodoPagamento.Pix;
            if (name.ToLower().Contains("crediary"))
                return MetodoPagamento.Crediary;
            if (name.ToLower().Contains("link"))
                return MetodoPagamento.Link;
            if (name.ToLower().Contains("recurrent"))
                return MetodoPagamento.Recurrent;
            if (name.ToLower().Contains("typed"))
                return MetodoPagamento.Typed;
            return MetodoPagamento.Void;
        }

        public static StatusPagamento RetornaStatusPagamento(string name)
        {
            // Substring checks in order: "approved" is tested first, so a name containing both
            // "approved" and "cancelled" maps to Approved. Unmatched names give Void.
            if (name.ToLower().Contains("approved"))
                return StatusPagamento.Approved;
            if (name.ToLower().Contains("rejected"))
                return StatusPagamento.Rejected;
            if (name.ToLower().Contains("pending"))
                return StatusPagamento.Pending;
            if (name.ToLower().Contains("cancelled"))
                return StatusPagamento.Cancelled;
            if (name.ToLower().Contains("aborted"))
                return StatusPagamento.Aborted;
            if (name.ToLower().Contains("done"))
                return StatusPagamento.Done;
            return StatusPagamento.Void;
        }

        public static SubMetodoPagamento? RetornaSubMetodoPagamento(string name)
        {
            // A null or empty name gives null, so imp_submetodopgto can stay empty. A name that is
            // present but unrecognised gives Void.
            if (string.IsNullOrEmpty(name))
                return null;
            if (name.ToLower().Contains("full_payment"))
                return SubMetodoPagamento.FullPayment;
            if (name.ToLower().Contains("predated_debit"))
                return SubMetodoPagamento.PreDatedDebit;
            if (name.ToLower().Contains("financed_debit"))
                return SubMetodoPagamento.FinancedDebit;
            if (name.ToLower().Contains("financed_no_fees"))
                return SubMetodoPagamento.FinancedNoFees;
            if (name.ToLower().Contains("financed_with_fees"))
                return SubMetodoPagamento.FinancedWithFees;
            return SubMetodoPagamento.Void;
        }

        /// <summary>
        /// Serializes dados as UTF-8 JSON with the application/json content type.
        /// </summary>
        private Tuple<System.Net.HttpStatusCode, string> Post(string url, dynamic dados)
        {
            HttpRequestMessage request = new HttpRequestMessage
            {
                RequestUri = new Uri(url),
                Method = HttpMethod.Post,
                Content = new StringContent(JsonConvert.SerializeObject(dados), System.Text.Encoding.UTF8, "application/json")
            };

            return EfetuarRequisicao(request);
        }

        private Tuple<System.Net.HttpStatusCode, string> Get(string url)
        {
            HttpRequestMessage request = new HttpRequestMessage
            {
                RequestUri = new Uri(url),
                Method = HttpMethod.Get,
            };

            return EfetuarRequisicao(request);
        }

        /// <summary>
        /// Sends the request synchronously, blocking on .Result, with a fresh HttpClient for each
        /// call. It returns the status code and raw body text.
        /// </summary>
        private Tuple<System.Net.HttpStatusCode, string> EfetuarRequisicao(HttpRequestMessage request)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    // The TimeSpan of 0 hours, 1 minute and 30 seconds gives a 90-second limit for
                    // each request.
                    client.Timeout = new TimeSpan(0, 1, 30);
                    var response = client.SendAsync(request).Result;
                    var result = response.Content.ReadAsStringAsync().Result;
                    return Tuple.Create(response.StatusCode, result);
                }
            }
            catch (Exception)
            {
                // Any exception, timeout included, is reported as InternalServerError with a fixed
                // message as the body. Callers get this text back in place of JSON.
                return Tuple.Create(System.Net.HttpStatusCode.InternalServerError, "Erro ao efetuar requisição");
            }
        }

    }
}
