/*
 * Tax incidence regime: non-cumulative (1), cumulative (2) or both together (3).
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum IndIncidenciaTributaria
    {
        [Description("Regime Não Cumulativo")]
        regimeNaoCumulativo = 1,
        [Description("Regime Cumulativo")]
        regimeCumulativo = 2,
        [Description("Regime Não Cumulativo e Cumulativo")]
        regimeNaoCumulativoECumulativo = 3
    }
}
