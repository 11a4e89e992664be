/*
 * Lists ICMS operation-situation codes, each with an XmlEnum text and a Description that repeat
 * its numeric value, so the XML code and an int cast agree.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Código de Situação da Operação
    /// </summary>
    public enum Csosnicms
    {
        [XmlEnum("101"), Description("101")]
        Csosn101 = 101,
        [XmlEnum("102"), Description("102")]
        Csosn102 = 102,
        [XmlEnum("103"), Description("103")]
        Csosn103 = 103,
        [XmlEnum("201"), Description("201")]
        Csosn201 = 201,
        [XmlEnum("202"), Description("202")]
        Csosn202 = 202,
        [XmlEnum("203"), Description("203")]
        Csosn203 = 203,
        [XmlEnum("300"), Description("300")]
        Csosn300 = 300,
        [XmlEnum("400"), Description("400")]
        Csosn400 = 400,
        [XmlEnum("500"), Description("500")]
        Csosn500 = 500,
        /// <summary>
        /// Values have gaps, such as 103 to 201, so loops over members should use Enum.GetValues
        /// rather than counting.
        /// </summary>
        [XmlEnum("900"), Description("900")]
        Csosn900 = 900
    }
}
