/*
 * IPI assessment period: Mensal is 0, the default, and Decendial 1.
 */
namespace MelbeTro.Domain.Enuns
{
    public enum IndPeriodoApuracaoIpi
    {
        Mensal = 0,
        Decendial = 1,
    }
}
