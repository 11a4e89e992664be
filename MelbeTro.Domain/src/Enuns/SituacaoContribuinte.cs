/*
 * Taxpayer status: not enabled (0), which is the default, or enabled (1).
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum SituacaoContribuinte
    {
        [Description("Não habilitado")]
        NaoHabilitado = 0,
        [Description("Habilitado")]
        Habilitado = 1
    }
}
