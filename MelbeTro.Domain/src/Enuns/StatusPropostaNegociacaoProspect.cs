/*
 * Proposal states numbered 0 to 2; Enviada is 0, the default for an unset value.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum StatusPropostaNegociacaoProspect
    {
        [Description("Enviada")]
        Enviada = 0,

        [Description("Aceita")]
        Aceita = 1,

        [Description("Reprovada")]
        Reprovada = 2
    }
}
