/*
 * Payment types numbered 0 to 7, with Void at 0.
 */
namespace MelbeTro.Data.Local.Enum
{
    public enum TipoPagamento
    {
        Void = 0,
        CashPayment = 1,
        CreditPayment = 2,
        DebitPayment = 3,
        PAYPAL = 4,
        PPAL = 5,
        PPRO = 6,
        SCRED = 7
    }
}
