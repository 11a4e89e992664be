/*
 * Holds one rate, asn_percaliquota, keyed by year asn_ano and month asn_mes, with an optional id.
 */
namespace MelbeTro.Domain.DTO.API
{
    public class AliquotaSimplesNacional
    {
        public long? asn_id { get; set; }

        public int asn_ano { get; set; }

        public int asn_mes { get; set; }

        public decimal asn_percaliquota { get; set; }
    }
}
