/*
 * Flat item row: product id, description, quantity, EAN, codes, reference and sale price, plus an
 * optional grade id, grade EAN and grade description. pro_codigo and prg_id are nullable; the
 * decimals default to 0.
 */
namespace MelbeTro.Domain.DTO
{
    public class ListaItensNotaEtqDTO
    {
        public long pro_id { get; set; }
        public string pro_descricao { get; set; }   
        public decimal nfi_qtde { get; set; }                 
        public string pro_ean { get; set; }                       
        public long? pro_codigo { get; set; }
        
        public string pro_codigoetiqueta { get; set; }

        public string pro_referencia { get; set; }

        public decimal lpi_valorvenda { get; set; }

        public long? prg_id { get; set; }

        public string prg_ean { get; set; }
        
        public string descricaograde { get; set; }
    }
}
