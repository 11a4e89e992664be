/*
 * Four statuses numbered 1 to 4, so a default 0 matches no member.
 */
namespace MelbeTro.Data.Local.Entidades
{
    public enum ImportacaoStatusTipo
    {
        EnviadoReceber = 1,
        Recebido = 2,
        Cancelado = 3,
        ErroProcessamento = 4
    }
}
