/*
 * Seven integration kinds numbered 1 to 7, so a default 0 matches no member.
 */
namespace MelbeTro.Data.Local.Entidades
{
    public enum FormaPagtoTipoIntegracao
    {
        TEF = 1,
        Stone = 2,
        Payer = 3,
        PayGo = 4,
        StonePos = 5,
        CreditoVia = 6,
        VIVACompraSegura = 7
    }
}
