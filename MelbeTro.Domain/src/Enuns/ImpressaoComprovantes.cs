using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Impressão dos Comprovantes
    /// </summary>
    public enum ImpressaoComprovantes
    {
        /// <summary>
        /// Imprimir Automaticamente
        /// </summary>
        [Description("Imprimir Automaticamente")]
        Imprimir = 0,
        /// <summary>
        /// Solicitar ao usuário permissão para impressão
        /// </summary>
        [Description("Solicitar ao Usuário Permissão para Impressão")]
        PerguntarAoUsuario = 1,
        /// <summary>
        /// Não realizar a impressão
        /// </summary>
        [Description("Não Realizar a Impressão")]
        NaoImprimir = 2
    }
}
