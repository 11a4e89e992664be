/*
 * Vehicle states with Acabado set to 1 and the rest following as 2 and 3, matching their XmlEnum
 * strings.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum CondicaoVeiculo
    {
        [XmlEnum("1")]
        [Description("Acabado")]
        Acabado = 1,
        [XmlEnum("2")]
        [Description("Inacabado")]
        Inacabado,
        [XmlEnum("3")]
        [Description("Semi acabado")]
        SemiAcabado
    }
}
