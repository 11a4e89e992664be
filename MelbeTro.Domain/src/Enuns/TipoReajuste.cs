/*
 * Adjustment kinds numbered 1 to 3: by index, by fixed percentage or by fixed value.
 */
namespace MelbeTro.Domain.Enuns
{
    public enum TipoReajuste
    {
        Indice = 1,
        PercentualFixo = 2,
        ValorFixo = 3
    }
}
