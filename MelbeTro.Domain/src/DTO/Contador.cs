/*
 * Holds an accountant's record: CPF and CNPJ strings, CRC number, address with an int IBGE city
 * code, phone, a password string and an active flag.
 */
namespace MelbeTro.Domain.DTO.API
{
    public class Contador
    {
        public long? con_id { get; set; }

        public string con_cpf { get; set; }

        public string con_cnpjescritorio { get; set; }

        public string con_cnpj { get; set; }

        public string con_email { get; set; }

        public string con_cep { get; set; }

        public string con_nome { get; set; }

        public string con_numerocrc { get; set; }

        public string con_cidade { get; set; }

        /// <summary>
        /// Plain int, so a missing code reads 0 while the other address parts read null.
        /// </summary>
        public int con_ibge { get; set; }

        public string con_uf { get; set; }

        public string con_logradouro { get; set; }

        public string con_numerologradouro { get; set; }

        public string con_complemento { get; set; }

        public string  con_bairro { get; set; }

        public string con_telefone { get; set; }

        /// <summary>
        /// The password is carried as a plain string inside this record.
        /// </summary>
        public string con_senha { get; set; }

        public bool con_ativo { get; set; }
    }
}
