/*
 * Two kinds numbered 1 and 2, so a default 0 matches no member.
 */
namespace MelbeTro.Data.Local.Entidades
{
    public enum ItemFinanceiro
    {
        PagamentoCrediario = 1,
        ValePresente = 2
    }
}
