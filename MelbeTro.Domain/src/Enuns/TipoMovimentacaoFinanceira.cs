/*
 * Financial movement kinds: out (1), in (2) and transfer (3).
 */
using System.ComponentModel;


namespace MelbeTro.Domain.Enuns
{
    public enum TipoMovimentacaoFinanceira
    {
        [Description("Saida")]
        Saida = 1,
        [Description("Entrada")]
        Entrada = 2,
        [Description("Transferência")]
        Transferencia = 3

    }
}
