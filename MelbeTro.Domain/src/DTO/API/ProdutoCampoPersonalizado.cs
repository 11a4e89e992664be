/*
 * Links a cap_id to a pro_id with a string value; pcp_id is nullable and may be absent.
 */
using System;

namespace MelbeTro.Domain.DTO.API
{
    public class ProdutoCampoPersonalizado
    {
        public Nullable<long> pcp_id { get; set; }

        public long pro_id { get; set; }

        public long cap_id { get; set; }

        public string pcp_valor { get; set; }
    }
}
