/*
 * Instalment states numbered 0 to 4; ParcelaAberta is 0, so an unset instalment status reads as
 * open.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum StatusParcela
    {
        [Description("Parcela em Aberto")]
        ParcelaAberta = 0,

        [Description("Pagamento Parcial")]
        PagamentoParcial = 1,

        [Description("Liquidada")]
        Liquidada = 2,

        [Description("Reparcelada")]
        Reparcelada = 3,
        [Description("Cancelada")]
        Cancelada = 4
    }
}
