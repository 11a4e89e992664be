/*
 * Holds one invoice item line as plain properties; quantity and unit price are non-nullable
 * decimals, so an unset item reads zero for both.
 */
namespace MelbeTro.Domain.DTO
{
    public class ListaItensNotaFiscalDTO
    {
        public long pro_id { get; set; }
        public string pro_descricao { get; set; }
        public decimal nfi_qtde { get; set; }
        public decimal nfi_valorunitario { get; set; }
        public int nfi_numeroitem { get; set; }
        public string nfi_ean { get; set; }
        public string nfi_unidademedida { get; set; }
    }
}
