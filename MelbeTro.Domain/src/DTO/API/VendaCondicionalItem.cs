/*
 * One line of a conditional sale; amounts are decimal, and the ids and the returned quantity may
 * be null.
 */
namespace MelbeTro.Domain.DTO.API
{
    public class VendaCondicionalItem
    {
        public long? vci_id { get; set; }
        public long pro_id { get; set; }
        public long? prg_id { get; set; }
        public int vci_sequencia { get; set; }
        public decimal vci_quantidade { get; set; }
        public decimal vci_valorun { get; set; }
        public decimal? vci_devolvido { get; set; }
    }
}
