/*
 * All six members are strings, so pee_numero and cep_cep keep whatever text they are given,
 * including leading zeros and non-digits.
 */
namespace MelbeTro.Domain.DTO
{
    public class EnderecoPrincipalPessoaDTO
    {

        public string log_logradouro { get; set; }

        public string pee_numero { get; set; }

        public string bai_nome { get; set; }

        public string cep_cep { get; set; }

        public string cid_descricao { get; set; }

        public string est_sigla { get; set; }
    }
}
