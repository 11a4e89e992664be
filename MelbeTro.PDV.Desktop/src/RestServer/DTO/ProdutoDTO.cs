/*
 * Product offered for sale. It has three nullable sale values, lpi_valorvenda, prg_valorvenda and
 * valorvenda, and two barcode fields, pro_ean and ean. The class holds no rule for choosing among
 * them.
 */
namespace MelbeTro.PDV.Desktop.RestServer.DTO
{
    public class ProdutoDTO
    {
        public long pro_id { get; set; }
        public string pro_descricao { get; set; }
        public long pro_codigo { get; set; }
        public string pro_ean { get; set; }
        public string ean { get; set; }
        public decimal? lpi_valorvenda { get; set; }
        public decimal? prg_valorvenda { get; set; }
        public decimal? valorvenda { get; set; }
        public long? prg_id { get; set; }
        public string ump_id { get; set; }
        public string mar_nome { get; set; }
        public string gru_nome { get; set; }
        public string sgp_nome { get; set; }
        public string modalidade { get; set; }
    }
}
