/*
 * Models payment data and its history. DadosPagamento holds the payment type, date, amount, card
 * and a list of RetornoPagamento records. Each record names an Account, a type, a creation time
 * and a data payload.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelbeTro.Domain.DTO.Pagamento
{
    public class Account
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class DadosPagamento
    {
        public int TipoPagamento { get; set; }
        public DateTime DataInclusao { get; set;}
        public decimal ValorPagamento { get; set; }
        public CartaoCredito Cartao {get;set;}
        /// <summary>
        /// Not initialized, so the history is null until a caller assigns a list.
        /// </summary>
        public List<RetornoPagamento> HistoricoPagamento { get; set; }
        
    }

    public class GatewayResponse
    {
        public string code { get; set; }
    }

  
    public class Item
    {
        public int amount { get; set; }
        public int quantity { get; set; }
        public string description { get; set; }
    }

    /// <summary>
    /// Lower-case names match JSON keys as written, and Newtonsoft.Json also matches property names
    /// case-insensitively when it reads.
    /// </summary>
    public class RetornoPagamento
    {
        public string id { get; set; }
        public Account account { get; set; }
        public string type { get; set; }
        /// <summary>
        /// The creation time is kept as unparsed text.
        /// </summary>
        public string created_at { get; set; }
        public Data data { get; set; }
    }
}
