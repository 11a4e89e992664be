/*
 * Flat product entry carrying id, code, description, sale price and an image file string, with no
 * logic.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class ProdutoFavoritoDTO
    {
        public long pro_id { get; set; }
        public long pro_codigo { get; set; }
        public string pro_descricao { get; set; }
        public decimal lpi_valorvenda { get; set; }
        public string arquivoImagem { get; set; }
    }
}
