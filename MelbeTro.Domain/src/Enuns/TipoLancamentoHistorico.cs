/*
 * History entry kinds: Saida is 1, Entrada is 2, and Ambos is 3, whose label reads Extra-Caixa.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoLancamentoHistorico
    {
        [Description("Saída")]
        Saida = 1,

        [Description("Entrada")]
        Entrada = 2,

        [Description("Extra-Caixa")]
        Ambos = 3
    }
}
