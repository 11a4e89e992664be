/*
 * Plain data holder for one phone entry and the element type of ClientePdvDTO.telefone.
 */
namespace MelbeTro.PDV.Desktop.DTO {

    public class ClienteTelefoneDTO {
        public int Id { get; set; }
        public string psc_numero { get; set; }
        /// <summary>
        /// Non-nullable here, while the matching psc_principal on ClientePdvDTO is nullable.
        /// </summary>
        public bool psc_principal { get; set; }
        public string psc_ramal { get; set; }
        public string psc_observacao { get; set; }
        public int tpt_id { get; set; }
        public long? pes_id { get; set; }
        public long? psc_id { get; set; }
        /// <summary>
        /// Nullable, so null is distinct from false.
        /// </summary>
        public bool? psc_whatsapp { get; set; }
    }
}
