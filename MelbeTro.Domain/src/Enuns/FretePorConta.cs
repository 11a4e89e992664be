using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Tipo do Frete
    /// </summary>
    public enum FretePorConta
    {
        /// <summary>
        /// Por conta do Emitente
        /// </summary>
        [Description("Emitente")]
        Emitente = 1,
        /// <summary>
        /// Por conta do Destinatário
        /// </summary>
        [Description("Destinatário")]
        Destinatario = 2
    }
}
