/*
 * Flat record of one row's person and client fields. long and Int32 are the same types as Int64
 * and int, so these values copy into other DTOs without casts.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ClientePessoaDTO
    {
        public long pes_id { get; set; }
        public string pes_nome { get; set; }
        public long cli_id { get; set; }
        /// <summary>
        /// Nullable, so an absent cli_codigo reads as null, not 0.
        /// </summary>
        public long? cli_codigo { get; set; }
        public Int32 pes_fisicajuridica { get; set; }
        public string pef_cpf { get; set; }
        public string pej_cnpj { get; set; }
        public string pej_inscricaoestadual { get; set; }
        public string pes_idestrangeiro { get; set; }
    }
}
