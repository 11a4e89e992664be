/*
 * Operation destination, which is internal, interstate or abroad; XmlEnum gives the text
 * XmlSerializer writes for each member.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoIdDest
    {
        [XmlEnum("1")]
        [Description("Operação Interna")]
        tdInterna = 1,

        [XmlEnum("2")]
        [Description("Operação Interestadual")]
        tdInterestadual = 2,

        [XmlEnum("3")]
        [Description("Operação Exterior")]
        tdExterior = 9,
    }
}
