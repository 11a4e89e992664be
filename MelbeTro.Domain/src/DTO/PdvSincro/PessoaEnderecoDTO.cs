/*
 * Person address for PDV sync with its type, CEP, city, district, street, number, complement,
 * reference, state, a main-address flag, an optional IBGE city code and a state registration.
 */
namespace MelbeTro.Domain.DTO.PdvSincro
{
    public class PessoaEnderecoDTO
    {

        public long pee_id { get; set; }
        public long pes_id { get; set; }
        public int tpe_id { get; set; }
        public int pse_id { get; set; }
        public string pee_cep { get; set; }
        public string pee_cidade { get; set; }
        public string pee_bairro { get; set; }
        public string pee_endereco { get; set; }
        public string pee_numero { get; set; }
        public string pee_complemento { get; set; }
        public string pee_referencia { get; set; }
        public string pee_uf { get; set; }
        public bool pee_enderecoprincipal { get; set; }
        public int? cid_ibge { get; set; }
        /// <summary>
        /// The only field with a pie_ prefix among the pee_ address fields.
        /// </summary>
        public string pie_inscricaoestadual { get; set; }

    }
}
