/*
 * Flat product lookup row keyed by emp_id and pro_id, with optional prg_ values. prg_id is
 * nullable, so null means the row has no prg_ entry.
 */
namespace MelbeTro.Domain.DTO
{
    public class ProdutoNotaDTO
    {
        public int emp_id { get; set; }
        public long pro_id { get; set; }
        public long pro_codigo { get; set; }
        public string pro_ean { get; set; }
        public string prg_ean { get; set; }
        public long? prg_id { get; set; }
        public string pro_codigoetiqueta { get; set; }
        public string pro_descricao { get; set; }
        public string pro_referencia { get; set; }
    }
}
