/*
 * Account kind: cash box (1) or bank (2).
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoConta
    {

        [Description("Caixa")]
        Caixa = 1,
        [Description("Banco")]
        Banco = 2
    }
}
