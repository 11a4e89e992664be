/*
 * Names currency and index codes, each tagged with a Description attribute that holds its display
 * text.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Codes start at 4. Zero, the default, and 1 to 3 name no currency.
    /// </summary>
    public enum CodigoMoeda
    {
        [Description("Sem definição")]
        SemDefinicao = 0,
        [Description("ITRD")]
        ITRD = 4,
        [Description("IDTR")]
        IDTR = 5,
        [Description("UFIR Diária")]
        UFIR_Diaria = 6,
        [Description("UFIR Mensal")]
        UFIR_Mensal = 7,
        [Description("FAJ-TR")]
        FAJ_TR = 8,
        /// <summary>
        /// Every code is set explicitly, so reordering members leaves each stored number unchanged;
        /// Real is 9.
        /// </summary>
        [Description("Real R$")]
        Real = 9,
        [Description("TR")]
        TR = 10,
        [Description("IGPM")]
        IGPM = 11,
        [Description("CDI")]
        CDI = 12,
        /// <summary>
        /// Percentual holds the highest code, 13, so a new member needs its own explicit number.
        /// </summary>
        [Description("Percentual")]
        Percentual = 13
    }
}
