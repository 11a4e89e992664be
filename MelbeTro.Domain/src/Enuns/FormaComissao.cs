using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Geração da Comissão
    /// </summary>
    public enum FormaComissao
    {
        /// <summary>
        /// Recebimento
        /// </summary>
        [Description("Recebimento")]
        Recebimento = 1,
        /// <summary>
        /// Faturamento
        /// </summary>
        [Description("Faturamento")]
        Faturamento = 2
    }
}
