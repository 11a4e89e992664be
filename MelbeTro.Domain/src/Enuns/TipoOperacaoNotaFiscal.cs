/*
 * Invoice operation: entry (0, the default) or exit (1).
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoOperacaoNotaFiscal
    {
        [Description("Entrada")]
        Entrada = 0,

        [Description("Saída")]
        Saida = 1
    }
}
