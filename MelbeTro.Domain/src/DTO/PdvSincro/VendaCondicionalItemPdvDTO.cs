/*
 * One item of a condicional sale, linked to its header by vnc_id. prg_id is optional, while every
 * quantity and value is a non-nullable decimal.
 */
namespace MelbeTro.Domain.DTO.PdvSincro
{
    public class VendaCondicionalItemPdvDTO
    {
        public long vci_id { get; set; }
        public long vnc_id { get; set; }
        public long pro_id { get; set; }
        public long? prg_id { get; set; }
        public int vci_sequencia { get; set; }
        public decimal vci_quantidade { get; set; }
        public decimal vci_valorun { get; set; }
        public decimal vci_devolvido { get; set; }
    }
}
