/*
 * SPED file kinds: EFD-ICMS/IPI is 1, EFD-Contribuições is 2 and EFD-Reinf is 3.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoSPED
    {
        [Description("EFD-ICMS/IPI")]
        EfdIcmsIpi = 1,

        [Description("EFD-Contribuições")]
        EfdContribuicoes = 2,

        [Description("EFD-Reinf")]
        EfdReinf = 3
    }
}
