using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Indicador da IE do destinatário.
    /// </summary>
    public enum indIEDest
    {
        /// <summary>
        /// 1-Contribuinte ICMS
        /// </summary>
        [XmlEnum("1")]
        [Description("Contribuinte ICMS")]
        ContribuinteICMS = 1,

        /// <summary>
        /// 2-Contribuinte isento de inscrição
        /// </summary>
        [XmlEnum("2")]
        [Description("Contribuinte isento de inscrição")]
        Isento = 2,

        /// <summary>
        /// 9-Não Contribuinte
        /// </summary>
        [XmlEnum("9")]
        [Description("Não Contribuinte")]
        NaoContribuinte = 9
    }
}
