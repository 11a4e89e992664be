/*
 * ICMS assessment periods numbered 1 to 3: monthly, fortnightly and ten-day.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoApuracaoIcms
    {
        [Description("Mensal")]
        Mensal = 1,

        [Description("Quinzenal")]
        Quinzenal = 2,

        [Description("Decendial")]
        Dezenal = 3
    }
}
