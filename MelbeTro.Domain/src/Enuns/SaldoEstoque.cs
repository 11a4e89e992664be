/*
 * Stock balance filter: all (0), with balance, without balance, or negative balance.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum SaldoEstoque
    {
        [Description("Todos")]
        Todos = 0,
        [Description("Com saldo")]
        ComSaldo = 1,
        [Description("Sem saldo")]
        SemSaldo = 2,
        [Description("Saldo negativo")]
        SaldoNegativo = 3
    }
}
