/*
 * Links a cap_id to a cli_id with a string value; ccp_id is nullable and may be absent.
 */
using System;

namespace MelbeTro.Domain.DTO.API
{
    public class ClienteCampoPersonalizado
    {
        public Nullable<long> ccp_id { get; set; }

        public long cli_id { get; set; }

        public long cap_id { get; set; }

        public string ccp_valor { get; set; }
    }
}
