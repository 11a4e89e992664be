/*
 * Calculation either by fixed value (1) or by percentage (2).
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoCalculo
    {
        [Description("Valor")]
        Valor = 1,
        [Description("Percentual")]
        Percentual = 2
    }
}
