/*
 * Every value is nullable, so unset differs from zero or false; DadosFormaPagamentoDTO carries one
 * of these.
 */
namespace MelbeTro.PDV.Desktop.DTO
{
    public class CondicaoPgto
    {
        public int? cpg_id { get; set; }
        public string cpg_descricao { get; set; }
        public decimal? cpg_descontopadrao { get; set; }
        public decimal? cpg_percentualjuros { get; set; }
        public bool? cpg_ativo { get; set; }
    }
}
