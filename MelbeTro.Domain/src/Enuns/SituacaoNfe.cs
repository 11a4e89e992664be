/*
 * Electronic invoice status: authorized, denied or cancelled. The XmlEnum codes 1 to 3 match the
 * values.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum SituacaoNfe
    {
        [XmlEnum("1"), Description("Autorizada")]
        Autorizada = 1,
        [XmlEnum("2"), Description("Denegada")]
        DenegadaUso = 2,
        [XmlEnum("3"), Description("Cancelada")]
        Cancelada = 3
    }
}
