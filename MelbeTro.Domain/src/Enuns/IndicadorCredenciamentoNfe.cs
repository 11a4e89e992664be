/*
 * Same five statuses and XML digits as IndicadorCredenciamentoCte, so an int cast between the two
 * keeps the meaning.
 */
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum IndicadorCredenciamentoNfe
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
