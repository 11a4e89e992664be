/*
 * Payment methods numbered 0 to 8, with Void at 0.
 */
namespace MelbeTro.Data.Local.Enum
{
    public enum MetodoPagamento
    {
        Void = 0,
        Card = 1,
        Cash = 2,
        Pix = 3,
        PixLink = 4,
        Crediary = 5,
        Link = 6,
        Recurrent = 7,
        Typed = 8
    }
}
