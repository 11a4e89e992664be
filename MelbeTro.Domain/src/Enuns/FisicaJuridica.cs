using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Física ou Jurídica
    /// </summary>
    public enum FisicaJuridica
    {
        /// <summary>
        /// Física
        /// </summary>
        [Description("Física")]
        Fisica = 1,
        /// <summary>
        /// Jurídica
        /// </summary>
        [Description("Jurídica")]
        Juridica = 2,
        /// <summary>
        /// Estrangeiro
        /// </summary>
        [Description("Estrangeiro")]
        Estrangeiro = 3
    }
}
