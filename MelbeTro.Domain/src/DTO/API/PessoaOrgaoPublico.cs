/*
 * A flat record of pop_ strings, coordinates included, with pop_ativo as the only non-string
 * member; strings left unset are null rather than empty.
 */
using System;
namespace MelbeTro.Domain.DTO.API
{
    public class PessoaOrgaoPublico
    {
        public String pop_email { get; set; }
        public String pop_cep { get; set; }
        public String pop_nome { get; set; }
        public String pop_observacao { get; set; }
        /// <summary>
        /// pop_latitude and pop_longitude are strings, so no numeric range is enforced here.
        /// </summary>
        public String pop_latitude { get; set; }
        public String pop_longitude { get; set; }
        public String pop_numero { get; set; }
        public String pop_localreferencia { get; set; }
        public String pop_complemento { get; set; }
        public String pop_bairro { get; set; }
        public String pop_endereco { get; set; }
        public String pop_telefone { get; set; }
        public Boolean pop_ativo { get; set; }
    }

}
