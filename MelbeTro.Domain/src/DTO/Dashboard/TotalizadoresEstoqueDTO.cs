/*
 * Holds three stock cost totals as non-nullable decimals that default to 0.
 */
namespace MelbeTro.Domain.DTO.Dashboard
{
    public class TotalizadoresEstoqueDTO
    {
        public decimal vlr_custo_ultima_compra { get; set; }
        public decimal vlr_custo_informado { get; set; }
        public decimal vlr_custo_medio { get; set; }
    }
}
