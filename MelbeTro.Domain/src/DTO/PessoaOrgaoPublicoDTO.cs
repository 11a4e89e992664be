/*
 * Holds one record tied to a pej_id, with name, notes, active flag, contact and address fields.
 * Latitude and longitude are stored as strings, and this class does no parsing or range check on
 * them.
 */
namespace MelbeTro.Domain.DTO
{
    public class PessoaOrgaoPublicoDTO
    {
        public long pop_id { get; set; }
        public long pej_id { get; set; }
        public string pop_nome { get; set; }
        public string pop_observacao { get; set; }
        public bool pop_ativo { get; set; }
        public string pop_telefone { get; set; }
        public string pop_email { get; set; }
        public string pop_cep { get; set; }
        public string pop_endereco { get; set; }
        public string pop_bairro { get; set; }
        public string pop_complemento { get; set; }
        public string pop_localreferencia { get; set; }
        public string pop_numero { get; set; }
        public string pop_latitude { get; set; }
        public string pop_longitude { get; set; }
    }
}
