using System.Collections.Generic;

namespace MelbeTro.Domain.DTO.Pagamento
{
    /// <summary>
    /// Cartão de crédito guardado no gateway de pagamento (só os dados não sensíveis).
    /// </summary>
    public class CartaoCredito
    {
        public string id { get; set; }
        public string first_six_digits { get; set; }
        public string last_four_digits { get; set; }
        public string brand { get; set; }
        public string holder_name { get; set; }
        public int exp_month { get; set; }
        public int exp_year { get; set; }
        public string status { get; set; }
    }

    /// <summary>
    /// Dados do evento de pagamento devolvido pelo gateway (cobrança ou fatura).
    /// </summary>
    public class Data
    {
        public string id { get; set; }
        public string code { get; set; }
        public int amount { get; set; }
        public string status { get; set; }
        public string payment_method { get; set; }
        public string created_at { get; set; }
        public GatewayResponse gateway_response { get; set; }
        public List<Item> items { get; set; }
    }
}
