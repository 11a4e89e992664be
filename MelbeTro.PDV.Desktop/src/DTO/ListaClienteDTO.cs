/*
 * Client list row: a long Id, a name, two document fields, psc_numero and address fields, all
 * strings.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class ListaClienteDTO
    {
        public long Id { get; set; }
        public string pes_nome { get; set; }
        /// <summary>
        /// Held as strings, so leading zeros and formatting characters survive.
        /// </summary>
        public string pef_cpf { get; set; }
        public string pej_cnpj { get; set; }
        public string psc_numero { get; set; }
        public string pee_cep { get; set; }
        public string pee_endereco { get; set; }
        public string pee_numero { get; set; }
        public string pee_complemento { get; set; }
        public string pee_bairro { get; set; }
        public string pee_cidade { get; set; }
        public string pee_uf { get; set; }
    }
}
