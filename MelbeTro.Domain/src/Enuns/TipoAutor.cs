/*
 * Event author kinds; XmlEnum gives each one its digit for XmlSerializer, and the values skip 4, 7
 * and 8.
 */
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoAutor
    {
        [XmlEnum("1")]
        taEmpresaEmitente = 1,

        [XmlEnum("2")]
        taEmpresaDestinataria = 2,

        [XmlEnum("3")]
        taEmpresa = 3,

        [XmlEnum("5")]
        taFisco = 5,

        [XmlEnum("6")]
        taRFB = 6,

        [XmlEnum("9")]
        taOutrosOrgaos = 9,
    }
}
