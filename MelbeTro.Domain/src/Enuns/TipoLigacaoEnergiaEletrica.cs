/*
 * Electric connection kinds numbered 1 to 3: single-phase, two-phase and three-phase.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoLigacaoEnergiaEletrica
    {
        [Description("Monofásico")]
        Monofasico = 1,

        [Description("Bifásico")]
        Bifasico = 2,

        [Description("Trifásico")]
        Trifasico = 3
    }
}
