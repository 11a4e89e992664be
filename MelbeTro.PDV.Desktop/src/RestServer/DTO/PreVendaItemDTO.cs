/*
 * One pre-sale line with product id and optional prg_id, quantity and sale value. It also has an
 * optional discount, the description and the EAN.
 */
namespace MelbeTro.PDV.Desktop.RestServer.DTO
{
    public class PreVendaItemDTO
    {
        public long pro_id { get; set; }
        public long? prg_id { get; set; }
        public decimal quantidade { get; set; }
        public decimal valorvenda { get; set; }
        public decimal? valordesconto { get; set; }
        public string pro_descricao { get; set; }
        public string ean { get; set; }
    }
}
