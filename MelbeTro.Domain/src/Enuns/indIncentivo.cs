using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Identificador se o produto é incentivado
    /// </summary>
    public enum indIncentivo
    {
        /// <summary>
        /// iiSim
        /// </summary>
        [XmlEnum("1")]
        iiSim,

        /// <summary>
        /// iiNao
        /// </summary>
        [XmlEnum("2")]
        iiNao
    }
}
