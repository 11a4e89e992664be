/*
 * Holds a product's identifiers, codes, description, reference, ncm_codigo and a grade text;
 * prg_id is nullable, so it can be left unset.
 */
namespace MelbeTro.Domain.DTO
{
    public class ProdutoComGradeDTO
    {
        public long pro_id { get; set; }
        public long pro_codigo { get; set; }
        public string pro_ean { get; set; }
        public string pro_codigoetiqueta { get; set; }
        public string pro_descricao { get; set; }
        public string pro_referencia { get; set; }
        public string ncm_codigo { get; set; }
        public string grade { get; set; }

        public long? prg_id { get; set; }
    }
}
