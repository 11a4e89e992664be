using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Forma de Pagamento do Cheque
    /// </summary>
    public enum FormaPagamentoRenegociacaoCheque
    {
        /// <summary>
        /// Nenhum
        /// </summary>
        [Description("Nenhum")]
        Nenhuma = 0,
        /// <summary>
        /// Em Dinheiro
        /// </summary>
        [Description("Em Dinheiro")]
        Dinheiro = 1,
        /// <summary>
        /// Trocado por Outro Cheque
        /// </summary>
        [Description("Trocado por Outro Cheque")]
        Cheque = 2,
        /// <summary>
        /// Parcelamento da Dívida
        /// </summary>
        [Description("Parcelamento da Dívida")]
        Parcelado = 3
    }
}
