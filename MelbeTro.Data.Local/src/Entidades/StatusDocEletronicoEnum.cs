/*
 * Lists electronic document states, stored as the ints 0, 1, 2 and 4.
 */
namespace MelbeTro.Data.Local.Entidades
{
    public enum StatusDocEletronicoEnum
    {
        EmDigitacao = 0,
        Autorizado = 1,
        Cancelado = 2,
        Rejeitado = 4
    }
}
