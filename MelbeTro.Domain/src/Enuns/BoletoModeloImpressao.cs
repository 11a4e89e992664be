/*
 * Print layouts numbered 1 to 3, matching the digit in each label.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum BoletoModeloImpressao
    {
        [Description("1 - Febraban")]
        Febraban = 1,
        [Description("2 - Carnê")]
        Carne = 2,
        [Description("3 - Horizontal")]
        Horizontal = 3
    }
}
