/*
 * Purchase order states numbered 0 to 3; Nova is 0, so an unset status reads as Nova.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum StatusOrdemCompra
    {
        [Description("Nova")]
        Nova = 0,

        [Description("Recebimento Parcial")]
        RecebimentoParcial = 1,

        [Description("Recebimento Total")]
        RecebimentoTotal = 2,

        [Description("Cancelada")]
        Cancelada = 3
    }
}
