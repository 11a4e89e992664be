/*
 * Consignment states: open is 1, partial is 2 and closed is 3; no member is 0.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoStatusConsignacao
    {
        [Description("Aberta")]
        Aberta = 1,

        [Description("Parcial")]
        Parcial = 2,

        [Description("Encerrada")]
        Encerrada = 3
    }
}
