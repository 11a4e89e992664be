/*
 * Holds receita, despesa and resultado totals; resultado is stored here, not computed.
 */
namespace MelbeTro.Domain.DTO.Dashboard
{
    public class TotalizadoresReceitaDespesaDTO
    {
        public decimal vlr_total_receita { get; set; }
        public decimal vlr_total_despesa { get; set; }
        public decimal vlr_resultado { get; set; }
    }
}
