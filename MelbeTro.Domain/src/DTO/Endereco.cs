/*
 * Holds address data: city id and name, state abbreviation, postal code and its id, street,
 * neighbourhood, and a nested Cidade_info with the IBGE city code.
 */
namespace MelbeTro.Domain.DTO
{
    public class Endereco
    {
        public long cid_id { get; set; }

        public string est_sigla { get; set; }

        public string cid_descricao { get; set; }

        public string cep_cep { get; set; }

        public string log_descricao { get; set; }

        public string log_logradouro { get; set; }

        public int cep_id { get; set; }

        public string bai_nome { get; set; }

        public Cidade_info cidade_info { get; set; }
    }

    public class Cidade_info
    {
        public int codigo_ibge { get; set; }
    }
}
