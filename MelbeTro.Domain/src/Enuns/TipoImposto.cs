/*
 * Tax kinds: ICMS (1), ICMS-ST (2) and IPI (3).
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoImposto
    {
        [Description("ICMS")]
        Icms = 1,

        [Description("ICMS-ST")]
        IcmsST = 2,

        [Description("IPI")]
        Ipi = 3
    }
}
