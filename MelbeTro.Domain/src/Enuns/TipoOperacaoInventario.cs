/*
 * Inventory operation: remove (0, the default) or add (1).
 */
namespace MelbeTro.Domain.Enuns
{
    public enum TipoOperacaoInventario
    {
        Remover = 0,
        Adicionar = 1
    }
}
