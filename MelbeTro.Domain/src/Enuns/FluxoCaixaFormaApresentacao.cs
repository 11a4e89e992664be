/*
 * Chooses whether a cash-flow report is shown in analytic (1) or summarized (2) form.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum FluxoCaixaFormaApresentacao
    {
        [Description("Analítico")]
        Analitico = 1,
        [Description("Sintético")]
        Sintetico = 2,
    }
}
