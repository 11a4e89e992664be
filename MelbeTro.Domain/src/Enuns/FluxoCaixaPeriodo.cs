/*
 * Period length for cash-flow grouping, ordered from daily (1) to yearly (5), so a larger value
 * means a longer period.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum FluxoCaixaPeriodo
    {
        [Description("Diário")]
        Diario = 1,
        [Description("Semanal")]
        Semanal = 2,
        [Description("Quinzenal")]
        Quinzenal = 3,
        [Description("Mensal")]
        Mensal = 4,
        [Description("Anual")]
        Anual = 5,
    }
}
