/*
 * Send states stored as ints, with 0 for pending and 1 for sent.
 */
namespace MelbeTro.Data.Local.Entidades
{
    public enum eStatusEnvio
    {
        Pendente = 0,
        Enviado = 1
    }
}
