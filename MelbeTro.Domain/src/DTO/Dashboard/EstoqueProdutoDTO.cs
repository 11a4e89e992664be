/*
 * Holds one produto label with a stock balance and three separate cost totals, all non-nullable
 * decimals that default to 0.
 */
namespace MelbeTro.Domain.DTO.Dashboard
{
    public class EstoqueProdutoDTO
    {
        public decimal qtde_saldo_final { get; set; }
        public decimal vlr_custo_ultima_compra { get; set; }
        public decimal vlr_custo_informado { get; set; }
        public decimal vlr_custo_medio { get; set; }
        public string produto { get; set; }

    }
}
