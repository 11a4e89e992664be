/*
 * Card token record with an id, a type, creation and expiry times and nested card data. Both times
 * are non-nullable DateTime.
 */
using System;

namespace MelbeTro.Domain.DTO.CheckoutMelbeTro
{
    public class DadosTokenCartaoDTO
    {
        public string id { get; set; }
        public string type { get; set; }
        public DateTime created_at { get; set; }
        public DateTime expires_at { get; set; }
        public DadosCartaoCreditoTokenDTO card { get; set; }
    }
}
