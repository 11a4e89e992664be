/*
 * Defines two price-list item shapes: a full one that also carries product, list-header and grade
 * fields, and a reduced one holding only the ids and the sale value. Neither has any behavior.
 */
namespace MelbeTro.Domain.DTO
{
    public class ListaPrecoItemDTO
    {
        public long lpi_id { get; set; }
        public long ltp_id { get; set; }
        public long pro_id { get; set; }
        public string pro_ean { get; set; }
        public string pro_descricao { get; set; }
        public decimal lpi_valorvenda { get; set; }
        public decimal? lpi_perccomissao { get; set; }
        public bool lpi_naocalculacomissao { get; set; }
        public string ltp_nome { get; set; }
        public bool ltp_principal { get; set; }
        public long pro_codigo { get; set; }
        /// <summary>
        /// Nullable, unlike pro_id, so a row can carry a product while leaving prg_id unset.
        /// </summary>
        public long? prg_id { get; set; }
        public string prg_ean { get; set; }
        public string DescricaoGrade { get; set; }
    }
    public class ListaPrecoPadraoItemDTO
    {
        public long lpi_id { get; set; }
        public long ltp_id { get; set; }
        public long pro_id { get; set; }
        public decimal lpi_valorvenda { get; set; }
    }

}
