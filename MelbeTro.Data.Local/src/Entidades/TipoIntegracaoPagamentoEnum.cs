/*
 * Names the payment integrations, numbered 1 to 4, with no zero member.
 */
namespace MelbeTro.Data.Local.Entidades
{
    public enum TipoIntegracaoPagamentoEnum
    {
        TEF = 1,
        Stone = 2,
        Payer = 3,
        PayGo = 4
    }
}
