/*
 * Authority or court behind a process, numbered 0 to 4. Outros jumps to 9, so the values are not
 * contiguous.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum IndicadorProcesso
    {
        [Description("SEFAZ")]
        Sefaz = 0,
        [Description("Justiça Federal")]
        JusticaFederal = 1,
        [Description("Justiça Estadual")]
        JusticaEstadual = 2,
        [Description("Secex/RFB")]
        SecexRfb = 3,
        [Description("CONFAZ")]
        Confaz = 4,
        [Description("Outros")]
        Outros = 9
    }
}
