/*
 * Contribution type: basic rate only (1) or specific rates (2), with no member at 0.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum IndTipoContribuicao
    {
        [Description("Exclusivo a Alíquota Básica")]
        exclusivaAliquotaBasica = 1,
        [Description("Alíquotas Específicas")]
        aliquotasEspecificas = 2
    }
}
