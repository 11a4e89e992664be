/*
 * Cumulative-regime accounting basis: cash (1), accrual consolidated (2) or accrual detailed (9);
 * values 3 to 8 have no name.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum IndRegimeCumulativo
    {
        [Description("Regime de Caixa")]
        regimeCaixa = 1,
        [Description("Regime Competência - Escrituração Consolidada")]
        competenciaEscrituracaoConsolidada = 2,
        [Description("Regime Competência - Escrituração Detalhada ")]
        competenciaEscrituracaoDetalhada = 9,
    }
}
