/*
 * Firearm use class written to XML as 0 for permitted use and 1 for restricted, matching the
 * values.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum IndicadorArmaFogo
    {
        [XmlEnum("0"), Description("Uso permitido")]
        UsoPermitido = 0,
        [XmlEnum("1"), Description("Uso restrito")]
        UsoRestrito = 1
    }
}
