/*
 * Holds a single movement type, Caixa, stored as 2.
 */
namespace MelbeTro.Data.Local.Entidades
{
    public enum TipoMovimento
    {
        Caixa = 2
    }
}
