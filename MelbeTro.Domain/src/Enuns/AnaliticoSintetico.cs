/*
 * Two report detail levels: Analitico is 0 and Sintetico is 1.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum AnaliticoSintetico
    {
        [Description("Analítico")]
        Analitico,
        [Description("Sintético")]
        Sintetico
    }
}
