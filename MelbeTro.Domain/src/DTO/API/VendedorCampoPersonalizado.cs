/*
 * Links a cap_id to a ven_id with a string value; vcp_id is nullable and may be absent.
 */
using System;

namespace MelbeTro.Domain.DTO.API
{
    public class VendedorCampoPersonalizado
    {
        public Nullable<long> vcp_id { get; set; }

        public long ven_id { get; set; }

        public long cap_id { get; set; }

        public string vcp_valor { get; set; }
    }
}
