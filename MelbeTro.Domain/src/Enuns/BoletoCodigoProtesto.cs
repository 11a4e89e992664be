/*
 * Protest codes whose integer values match the leading digit of each Description, so casting that
 * number gives the labelled option.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum BoletoCodigoProtesto
    {
        [Description("1 - Protestar Dias Corridos")]
        ProtestarDiasCorridos = 1,
        [Description("2 - Protestar Dias Úteis")]
        ProtestarDiasUteis = 2,
        [Description("3 - Não Protestar")]
        NaoProtestar = 3,
        [Description("4 - Protestar Fim Falimentar - Dias Úteis")]
        ProtestarFimFalimentarDiasUteis = 4,
        [Description("5 - Protestar Fim Falimentar - Dias Corridos")]
        ProtestarFimFalimentarDiasCorridos = 5,
        /// <summary>
        /// Values 6 and 7 are skipped, so casting either one gives an undefined enum value rather
        /// than an error.
        /// </summary>
        [Description("8 - Negativação sem Protesto")]
        NegativacaoSemProtesto = 8,
        [Description("9 - Cancelamento Protesto Automático")]
        CancelamentoProtestoAutomatico = 9
    }
}
