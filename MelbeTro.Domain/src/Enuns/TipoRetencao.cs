/*
 * Withheld tax kinds numbered 1 to 9: INSS, IRRF, PIS, COFINS, CSLL, ISS, FUNRURAL, GILRAT and
 * SENAR, with each label matching its member name.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoRetencao
    {
        [Description("INSS")]
        INSS = 1,

        [Description("IRRF")]
        IRRF = 2,

        [Description("PIS")]
        PIS = 3,

        [Description("COFINS")]
        COFINS = 4,

        [Description("CSLL")]
        CSLL = 5,

        [Description("ISS")]
        ISS = 6,

        [Description("FUNRURAL")]
        FUNRURAL = 7,

        [Description("GILRAT")]
        GILRAT = 8,

        [Description("SENAR")]
        SENAR = 9
    }
}
