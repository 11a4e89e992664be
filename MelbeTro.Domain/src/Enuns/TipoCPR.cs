/*
 * Account kind: 1 is receivable and 2 is payable, each with a Portuguese label.
 */
using System.ComponentModel;


namespace MelbeTro.Domain.Enuns
{
    public enum TipoCPR
    {
        [Description("Conta a Receber")]
        Receber = 1,
        [Description("Conta a Pagar")]
        Pagar = 2
    }
}
