/*
 * Product price row with lpi_valorvenda and an optional prg_valorvenda that is null when absent.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class PrecoProdutoDTO
    {
        public long pro_id { get; set; }
        public string pro_descricao { get; set; }
        public decimal lpi_valorvenda { get; set; }
        public decimal? prg_valorvenda { get; set; }
    }
}
