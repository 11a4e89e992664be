/*
 * One element of VendaCondicionalPdvDTO.produto. It holds product identity fields: ids, code,
 * description, EAN and reference strings, and grade. It also has parent links and the sequence,
 * quantity, unit value and returned amount.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class VendaCondicionalItemPdvDTO
    {
        public long? Id { get; set; }
        public long? vci_id { get; set; }
        public long pro_codigo { get; set; }
        public string pro_descricao { get; set; }
        public decimal valorTotal { get; set; }
        public string pro_ean { get; set; }
        public string pro_referencia { get; set; }
        public string prg_ean { get; set; }
        public string grade { get; set; }
        /// <summary>
        /// The parent references have different types, int? VendaCondicionalId and long? vnc_id,
        /// and nothing here keeps them in step.
        /// </summary>
        public int? VendaCondicionalId { get; set; }
        public long? vnc_id { get; set; }
        public long pro_id { get; set; }
        public long? prg_id { get; set; }
        public int vci_sequencia { get; set; }
        public decimal vci_quantidade { get; set; }
        public decimal vci_valorun { get; set; }
        public decimal vci_devolvido { get; set; }
    }
}
