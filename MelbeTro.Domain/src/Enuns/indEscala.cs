using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Indicação de que a produção foi em escala relevante (art. 3º, V do decreto 9.601/2019)
    /// </summary>
    public enum indEscala
    {
        /// <summary>
        /// Produzido em Escala Relevante
        /// </summary>
        [XmlEnum("S")]
        S,

        /// <summary>
        /// Produzido em Escala NÃO Relevante
        /// </summary>
        [XmlEnum("N")]
        N
    }
}
