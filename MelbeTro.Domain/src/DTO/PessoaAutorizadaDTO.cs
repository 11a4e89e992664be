/*
 * Links a pef_id to a cli_id, with an active flag, an optional grp_id, a code string and a
 * non-nullable inclusion date.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class PessoaAutorizadaDTO
    {
        public long pea_id { get; set; }
        public long cli_id { get; set; }
        public long pef_id { get; set; }
        public bool pea_ativo { get; set; }
        public long? grp_id { get; set; }
        public string pea_codigodigital { get; set; }
        public DateTime pea_datainclusao { get; set; }
    }
}
