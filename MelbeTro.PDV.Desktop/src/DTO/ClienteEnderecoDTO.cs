/*
 * Plain data holder for one address entry. ClientePdvDTO keeps a list of these in its endereco
 * property.
 */
namespace MelbeTro.PDV.Desktop.DTO {

    public class ClienteEnderecoDTO {
        /// <summary>
        /// Id and pee_id are both nullable but of different types, and nothing here ties one to the
        /// other.
        /// </summary>
        public int? Id { get; set; }
        public long? pee_id { get; set; }
        public string pee_cep { get; set; }
        public string pee_cidade { get; set; }
        public string pee_bairro { get; set; }
        public string pee_endereco { get; set; }
        public string pee_numero { get; set; }
        public string pee_complemento { get; set; }
        public string pee_referencia { get; set; }
        public string pee_uf { get; set; }
        public int tpe_id { get; set; }
        public int pse_id { get; set; }
        /// <summary>
        /// Non-nullable, so an entry whose flag was never set reads as false.
        /// </summary>
        public bool pee_enderecoprincipal { get; set; }
        public string pie_inscricaoestadual { get; set; }
        public int? cid_ibge { get; set; }
    }
}
