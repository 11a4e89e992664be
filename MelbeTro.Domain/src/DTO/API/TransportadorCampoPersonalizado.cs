/*
 * Links a cap_id to a trn_id with a string value; tcp_id is nullable and may be absent.
 */
using System;

namespace MelbeTro.Domain.DTO.API
{
    public class TransportadorCampoPersonalizado
    {
        public Nullable<long> tcp_id { get; set; }

        public long trn_id { get; set; }

        public long cap_id { get; set; }

        public string tcp_valor { get; set; }
    }
}
