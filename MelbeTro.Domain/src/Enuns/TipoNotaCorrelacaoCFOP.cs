/*
 * Note kinds used in CFOP correlation, numbered 1 to 4: entry, return, reversal and model E/F.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoNotaCorrelacaoCFOP
    {
        [Description("Entrada")]
        Entrada = 1,

        [Description("Devolução")]
        Devolucao = 2,

        [Description("Estorno")]
        Estorno = 3,

        [Description("Modelo E/F")]
        MODELO_E_F = 4
    }
}
