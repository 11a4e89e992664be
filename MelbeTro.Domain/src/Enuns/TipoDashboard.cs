/*
 * Dashboard kinds numbered 0 to 2, with lower-case names and no labels.
 */
namespace MelbeTro.Domain.Enuns
{
    public enum TipoDashboard
    {
        gerencial = 0,
        financeiro = 1,
        estoque = 2
    }

}
