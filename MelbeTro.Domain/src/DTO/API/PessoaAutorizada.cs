/*
 * Holds pea_ fields plus a nested GrauParentesco whose only member is a nullable grp_id; pef_id is
 * the one non-nullable id.
 */
using System;

namespace MelbeTro.Domain.DTO.API
{
    public class PessoaAutorizada
    {
        public String pea_cpf { get; set; }
        public String pea_nome { get; set; }
        public Int64? pea_id { get; set; }
        public Boolean pea_ativo { get; set; }
        public String pea_codigodigital { get; set; }
        /// <summary>
        /// grauParentesco is null until assigned.
        /// </summary>
        public GrauParentesco grauParentesco { get; set; }
        public Int64? cli_id { get; set; }
        public Int64 pef_id { get; set; }
    }

    public class GrauParentesco
    {
        public Int32? grp_id { get; set; }
    }
}
