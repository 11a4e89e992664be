using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Quando um novo aplicativo for incluso no sistema, adicione o mesmo aqui.
    /// A conforme os módulos deste aplicativos forem desenvolvidos, adicione novos módulos no enum MenuNewApp, mantendo essa relação.
    /// </summary>
    public enum AplicativosNew
    {
        /// <summary>
        /// Starts at 1, so a default zero value names no application.
        /// </summary>
        [Description("Pré-Venda")]
        preVenda = 1
    }
}
