/*
 * Connection type whose value equals its phase count: single 1, two 2, three 3.
 */
namespace MelbeTro.Domain.Enuns
{
    public enum IndCodTipoLigacao
    {
        Monofasico = 1,
        Bifasico = 2,
        Trifasico = 3
    }
}
