/*
 * Final-consumer flag for an NF-e: 0 is normal and 1 is final consumer, serialized as those
 * digits.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoIndFinalNfe
    {
        [XmlEnum("0")]
        [Description("Normal")]
        tnNormal = 0,

        [XmlEnum("1")]
        [Description("Consumidor Final")]
        tnConsumidorFinal = 1,
    }
}
