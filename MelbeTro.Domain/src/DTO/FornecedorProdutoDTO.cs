/*
 * Links a supplier to a product with both sides' ids and codes, the supplier's own code and
 * description, and an optional grade id and EAN. ultimocusto stays null when no value is set.
 */
namespace MelbeTro.Domain.DTO
{
    public class FornecedorProdutoDTO
    {
        public long fpr_id { get; set; }
        public long for_id { get; set; }
        public string for_descricao { get; set; }
        public long for_codigo { get; set; }
        public long pro_id { get; set; }
        public long pro_codigo { get; set; }
        public string pro_ean { get; set; }
        public string fpr_codigo { get; set; }
        public string fpr_descricao { get; set; }
        public long? prg_id { get; set; }
        public string prg_ean { get; set; }
        public string pes_nome { get; set; }
        public decimal? ultimocusto { get; set; }
    }
}
