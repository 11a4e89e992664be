/*
 * A row that pairs a pea_ record with pes_nome, pef_cpf and an optional group. grp_id is nullable,
 * so a row may have no group at all.
 */
using System;

namespace MelbeTro.Domain.DTO
{
    public class ListaPessoaAutorizadaDTO
    {
        public long pea_id { get; set; }
        public long cli_id { get; set; }
        public bool pea_ativo { get; set; }
        public long? grp_id { get; set; }
        public long pef_id { get; set; }
        public string pes_nome { get; set; }
        public string pef_cpf { get; set; }
        public string grp_descricao { get; set; }
        public string pea_codigodigital { get; set; }
        public DateTime pea_datainclusao { get; set; }
    }
}
