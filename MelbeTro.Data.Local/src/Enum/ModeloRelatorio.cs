/*
 * Report models numbered 0 to 3, with NaoFiscal at 0.
 */
namespace MelbeTro.Data.Local.Enum
{
    public enum ModeloRelatorio
    {
        NaoFiscal = 0,
        Fiscal = 1,
        Fortes = 2,
        Grape = 3
    }
}
