/*
 * Batch movement kinds numbered 0 to 3: entry, exit, and entry or exit adjustments.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoMovimentoLote
    {
        [Description("Entrada")]
        Entrada = 0,

        [Description("Saida")]
        Saida = 1,

        [Description("Ajuste de Entrada")]
        AjusteEntrada = 2,

        [Description("Ajuste de Saida")]
        AjusteSaida = 3
    }
}
