/*
 * Five values numbered 1 to 5, so a default 0 matches no member.
 */
namespace MelbeTro.Data.Local.Entidades
{
    public enum FormaPagamentoEnum
    {
        Dinheiro = 1,
        Cheque = 2,
        CartaoCredito = 3,
        CartaoDebito = 4,
        CreditoLoja = 5
    }
}
