/*
 * Version note item kinds numbered 1 to 3: new feature, improvement and correction.
 */
namespace MelbeTro.Domain.Enuns
{
    public enum TipoItemVersao
    {
        Novidade = 1,
        Melhoria = 2,
        Correcao = 3
    }
}
