/*
 * Holds one grupo label with a stock balance and three separate cost totals, all non-nullable
 * decimals that default to 0.
 */
namespace MelbeTro.Domain.DTO.Dashboard
{
    public class EstoqueGrupoDTO
    {
        public decimal qtde_saldo_final { get; set; }
        public decimal vlr_custo_ultima_compra { get; set; }
        public decimal vlr_custo_informado { get; set; }
        public decimal vlr_custo_medio { get; set; }
        public string grupo { get; set; }

    }
}
