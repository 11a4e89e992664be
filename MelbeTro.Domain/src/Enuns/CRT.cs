/*
 * Tax regime codes; XmlEnum makes XmlSerializer write the digit instead of the member name.
 */
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum CRT
    {
        [XmlEnum("1")]
        SimplesNacional = 1,
        [XmlEnum("2")]
        SimplesNacionalExcessoSublimite = 2,
        [XmlEnum("3")]
        RegimeNormal = 3
    }
}
