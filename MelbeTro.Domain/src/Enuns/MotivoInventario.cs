/*
 * Reasons an inventory is taken, numbered 1 to 6. Each Description begins with its two-digit code,
 * so the label and the value must change together.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum MotivoInventario
    {
        [Description("01 - No final no período")]
        FinalPeriodo = 1,
        [Description("02 - Na mudança de forma de tributação da mercadoria (ICMS)")]
        MudancaFormaTributacao = 2,
        [Description("03 - Na solicitação da baixa cadastral, paralisação temporária e outras situações")]
        BaixaCadastral = 3,
        [Description("04 - Na alteração de regime de pagamento – condição do contribuinte")]
        AlteracaoRegimePagamento = 4,
        [Description("05 - Por determinação dos fiscos")]
        DeterminacaoFiscos = 5,
        /// <summary>
        /// This enum has no XmlEnum, so the padded codes in the labels exist only as display text.
        /// </summary>
        [Description("06 - Para controle das mercadorias sujeitas ao regime de substituição tributária – restituição/ ressarcimento/ complementação")]
        ControleSubstituicaoTributaria = 6
    }
}
