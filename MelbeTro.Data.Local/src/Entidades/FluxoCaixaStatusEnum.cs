/*
 * Three states numbered from 0, so a default value equals Aberto.
 */
namespace MelbeTro.Data.Local.Entidades
{
    public enum FluxoCaixaStatusEnum
    {
        Aberto = 0,
        Parcial = 1,
        Quitado = 2
    }
}
