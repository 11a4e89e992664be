/*
 * Event reception types, with Nenhum at 0.
 */
namespace MelbeTro.Data.Local.Enum
{
    public enum TipoRecepcaoEvento
    {
        Nenhum = 0,
        Cancelamento = 1,
        CartaCorrecao = 2
    }
}
