/*
 * Customer identity and address data; every field is a string, so document numbers, CEP and IBGE
 * codes keep any leading zeros.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class ClienteDadosXmlDTO
    {
        public string pes_nome { get; set; }
        public string pef_cpf { get; set; }
        public string pej_cnpj { get; set; }
        public string psc_numero { get; set; }
        public string pej_inscricaoestadual { get; set; }
        public string pee_endereco { get; set; }
        public string pee_numero { get; set; }
        public string pee_uf { get; set; }
        public string pee_bairro { get; set; }
        public string pee_cidade { get; set; }
        public string pee_cep { get; set; }
        public string cid_ibge { get; set; }
    }
}
