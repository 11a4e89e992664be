/*
 * Payment sub-methods numbered 0 to 5, with Void at 0.
 */
namespace MelbeTro.Data.Local.Enum
{
    public enum SubMetodoPagamento
    {
        Void = 0,
        FullPayment = 1,
        PreDatedDebit = 2,
        FinancedDebit = 3,
        FinancedNoFees = 4,
        FinancedWithFees = 5
    }
}
