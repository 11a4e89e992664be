/*
 * Which tax a debit or credit note adjusts: ICMS is 1, ICMS ST is 2 and IPI is 3.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoNotaDebitoCredito
    {
        [Description("ICMS")]
        DebitoCreditoICMS = 1,

        [Description("ICMS ST")]
        DebitoCreditoICMSST = 2,

        [Description("IPI")]
        DebitoCreditoIPI = 3
    }
}
