/*
 * Plain data holder that joins an item's ids and price with the ltp_ name and flag fields.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class ListaPrecoItemPdvDTO
    {
        public long lpi_id { get; set; }
        public long ltp_id { get; set; }
        public long pro_id { get; set; }
        public string pro_ean { get; set; }
        public string pro_descricao { get; set; }
        public decimal lpi_valorvenda { get; set; }
        /// <summary>
        /// Nullable, so null is distinct from 0. lpi_naocalculacomissao is a separate flag, and no
        /// logic here relates the two.
        /// </summary>
        public decimal? lpi_perccomissao { get; set; }
        public bool lpi_naocalculacomissao { get; set; }
        public string ltp_nome { get; set; }
        public bool ltp_principal { get; set; }
    }
}
