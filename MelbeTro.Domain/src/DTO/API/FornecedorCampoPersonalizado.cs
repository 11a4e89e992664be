/*
 * Links a cap_id to a for_id with a string value; fcp_id is nullable and may be absent.
 */
using System;

namespace MelbeTro.Domain.DTO.API
{
    public class FornecedorCampoPersonalizado
    {
        public Nullable<long> fcp_id { get; set; }

        public long for_id { get; set; }

        public long cap_id { get; set; }

        public string fcp_valor { get; set; }
    }
}
