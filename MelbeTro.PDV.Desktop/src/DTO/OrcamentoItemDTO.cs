/*
 * Item row of a pro_ product with an optional prg_id and decimal oit_qtde, oit_valorunitario and
 * oit_desconto; nothing here computes a line total from them.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class OrcamentoItemDTO
    {
        public long pro_id { get; set; }
        public string pro_descricao { get; set; }
        public long? prg_id { get; set; }
        public string grade { get; set; }
        public decimal oit_qtde { get; set; }
        public decimal oit_valorunitario { get; set; }
        public decimal oit_desconto { get; set; }
        public string oit_observacao { get; set; }
    }
}
