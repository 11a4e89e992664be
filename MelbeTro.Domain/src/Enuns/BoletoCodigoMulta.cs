/*
 * Two penalty codes, valued 1 and 2, each labelled by its Description text.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum BoletoCodigoMulta
    {
        [Description("1 - Valor Fixo")]
        ProtestarDiasCorridos = 1,
        [Description("2 - Percentual")]
        ProtestarDiasUteis = 2
    }
}
