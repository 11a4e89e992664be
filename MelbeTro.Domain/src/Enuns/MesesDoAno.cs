/*
 * Calendar months numbered 1 to 12, the same range as DateTime.Month, with Portuguese display
 * names. There is no zero member, so default(MesesDoAno) is not a month.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum MesesDoAno
    {
        [Description("Janeiro")]
        Janeiro = 1,
        [Description("Fevereiro")]
        Fevereiro = 2,
        /// <summary>
        /// The member is spelled Marco, while its Description keeps the accented form.
        /// </summary>
        [Description("Março")]
        Marco = 3,
        [Description("Abril")]
        Abril = 4,
        [Description("Maio")]
        Maio = 5,
        [Description("Junho")]
        Junho = 6,
        [Description("Julho")]
        Julho = 7,
        [Description("Agosto")]
        Agosto = 8,
        [Description("Setembro")]
        Setembro = 9,
        [Description("Outubro")]
        Outubro = 10,
        [Description("Novembro")]
        Novembro = 11,
        [Description("Dezembro")]
        Dezembro = 12
    }
}
