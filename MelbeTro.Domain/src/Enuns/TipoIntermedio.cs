/*
 * Import intermediation kinds: on own account, on account and order, or by order; values 1 to 3
 * serialize as the same digits.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoIntermedio
    {
        [Description("Importação por conta própria")]
        [XmlEnum("1")]
        ImportacaoContaPropria = 1,

        [Description("Importação por conta e ordem")]
        [XmlEnum("2")]
        ImportacaoContaOrdem = 2,

        [Description("Importação por encomenda")]
        [XmlEnum("3")]
        ImportacaoEncomenda = 3,
    }
}
