/*
 * Order situations numbered 1 to 3, from ABERTO to FINALIZADO.
 */
namespace MelbeTro.Data.Local.Enum
{
    public enum SituacaoPedido
    {
        ABERTO = 1,
        ATENDIDO = 2,
        FINALIZADO = 3
    }
}
