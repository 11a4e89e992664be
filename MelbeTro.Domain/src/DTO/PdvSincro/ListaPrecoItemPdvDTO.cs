/*
 * One price list entry for a product, with an optional prg_id, a required sale value and optional
 * commission settings.
 */
namespace MelbeTro.Domain.DTO.PdvSincro
{
    public class ListaPrecoItemPdvDTO
    {
        public long lpi_id { get; set; }
        public long ltp_id { get; set; }
        public long pro_id { get; set; }
        public long? prg_id { get; set; }
        public decimal lpi_valorvenda { get; set; }
        public decimal? lpi_perccomissao { get; set; }
        public bool? lpi_naocalculacomissao { get; set; }
    }
}
