/*
 * Defines a grade's id, EAN, optional sale value and description, plus a subclass that inherits
 * all of them and adds the product id, description and lpi_valorvenda.
 */
namespace MelbeTro.Domain.DTO
{
    public class ProdutoGradeDTO
    {
        public long? prg_id { get; set; }
        public string prg_ean { get; set; }
        public decimal? prg_valorvenda { get; set; }

        public string descricaoGrade { get; set; }
    }
    public class ProdutoGradeEanDTO: ProdutoGradeDTO
    {
        public long pro_id { get; set; }
        public string pro_descricao { get; set; }
        public decimal? lpi_valorvenda { get; set; }
    }
}
