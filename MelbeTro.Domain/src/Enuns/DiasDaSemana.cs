/*
 * Days of the week from Dom = 0 to Sab = 6, the same numbering as System.DayOfWeek, so casting
 * DayOfWeek.Sunday (0) yields Dom.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum DiasDaSemana
    {
        [Description("Dom")]
        Dom = 0,
        [Description("Seg")]
        Seg = 1,
        [Description("Ter")]
        Ter = 2,
        [Description("Qua")]
        Qua = 3,
        [Description("Qui")]
        Qui = 4,
        [Description("Sex")]
        Sex = 5,
        [Description("Sab")]
        Sab = 6
    }
}
