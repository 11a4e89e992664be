/*
 * Plain data holder for one item of a VendaCondicionalDTO, linked back by vnc_id. vci_devolvido is
 * a decimal kept apart from vci_quantidade, and nothing here checks one against the other.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class VendaCondicionalItensDTO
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
