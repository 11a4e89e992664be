/*
 * Payment types numbered 1 to 4, with English names and Portuguese labels: cash, credit, debit and
 * voucher.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoPagamento
    {
        [Description("Dinheiro")]
        Cash = 1,
        [Description("Credito")]
        Credit = 2,
        [Description("Debito")]
        Debit = 3,
        [Description("Voucher")]
        Voucher = 4
    }
}
