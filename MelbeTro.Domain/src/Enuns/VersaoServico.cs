using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Versão do serviço.
    /// </summary>
    public enum VersaoServico
    {
        /// <summary>
        /// Versão 1.00
        /// </summary>
        [XmlEnum("1.00")]
        [Description("Versão 1.00")]
        ve100,

        /// <summary>
        /// Versão 2.00
        /// </summary>
        [XmlEnum("2.00")]
        [Description("Versão 2.00")]
        ve200,

        /// <summary>
        /// Versão 3.10
        /// </summary>
        [XmlEnum("3.10")]
        [Description("Versão 3.10")]
        ve310,

        /// <summary>
        /// Versão 4.00
        /// </summary>
        [XmlEnum("4.00")]
        [Description("Versão 4.00")]
        ve400
    }
}
