/*
 * CT-e accreditation status serialized as the digits 0 to 4 equal to each value; with no
 * Description, display text is the member name.
 */
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum IndicadorCredenciamentoCte
    {
        [XmlEnum("0")]
        NaoCredenciado = 0,
        [XmlEnum("1")]
        Credenciado = 1,
        [XmlEnum("2")]
        CredenciadoTodasOperacoes = 2,
        [XmlEnum("3")]
        CredenciadoParcial = 3,
        [XmlEnum("4")]
        SemInformacaoSefaz = 4
    }
}
