/*
 * Receber is 1 and Pagar is 0, so default(PagarReceber) means payable.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum PagarReceber
    {
        [Description("Conta a Receber")]
        Receber = 1,
        [Description("Conta a Pagar")]
        Pagar = 0
    }
}
