/*
 * VIN condition: the integers are 0 and 1, but the XML holds the letters R and N.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum CondicaoVin
    {
        [XmlEnum("R")]
        [Description("Remarcado")]
        Remarcado,
        [XmlEnum("N")]
        [Description("Normal")]
        Normal
    }
}
