/*
 * Purpose of an NF-e: normal, complementary, adjustment or return, serialized by XmlSerializer as
 * the digits 1 to 4 that match each value.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum FinalidadeNfe
    {
        [XmlEnum("1"), Description("NF-e Normal")]
        NFeNormal = 1,
        [XmlEnum("2"), Description("NF-e Complementar")]
        NFeComplementar = 2,
        [XmlEnum("3"), Description("NF-e de Ajuste")]
        NFeAjuste = 3,
        [XmlEnum("4"), Description("Devolução")]
        DevolucaoMercadoria = 4
    }
}
