/*
 * Holds a single movement operation, Despesa, stored as the integer 5.
 */
namespace MelbeTro.Data.Local.Entidades
{
    public enum OperacaoMovimento
    {
        Despesa = 5
    }
}
