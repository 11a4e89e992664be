/*
 * NF-e direction, either entry 0 or exit 1, which XmlSerializer writes as those digits.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoNFe
    {
        [XmlEnum("0")]
        [Description("Entrada")]
        tnEntrada = 0,

        [XmlEnum("1")]
        [Description("Saída")]
        tnSaida = 1,
    }
}
