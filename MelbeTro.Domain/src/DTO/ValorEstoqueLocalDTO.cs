/*
 * Per-product row with two non-nullable decimal totals beside nullable pre_qtde and
 * pre_valorcustomedio values.
 */
namespace MelbeTro.Domain.DTO
{
    public class ValorEstoqueLocalDTO
    {
        public decimal valorEstoqueLocal { get; set; }
        public decimal qtdTotalEstoqueLocal { get; set; }
        public decimal? pre_qtde { get; set; }
        public decimal? pre_valorcustomedio { get; set; }
        public long pro_id { get; set; }
 
        public string pro_descricao { get; set; }
    }
}
