/*
 * Holds one client row tied to a price list through ltp_id, with person identifiers, name,
 * document, email and address fields as plain settable properties.
 */
namespace MelbeTro.Domain.DTO
{
    public class ListaPrecoClienteDTO
    {
        public long cli_id { get; set; }
        public long ltp_id { get; set; }
        public long pes_id { get; set; }
        public long cli_codigo { get; set; }
        public string pes_nome { get; set; }
        /// <summary>
        /// A plain int, so an unset instance reads 0; the document fields below exist side by side
        /// whatever its value.
        /// </summary>
        public int pes_fisicajuridica { get; set; }
        public string pef_cpf { get; set; }
        public string pej_cnpj { get; set; }
        public string pes_idestrangeiro { get; set; }
        public string pem_email { get; set; }
        public string pee_numero { get; set; }
        public string log_logradouro { get; set; }
        public string bai_nome { get; set; }
        public string cep_cep { get; set; }
        public string cid_nome { get; set; }
        public string est_sigla { get; set; }
        public string psc_numero { get; set; }
    }
}
