/*
 * Quote payment terms: upfront is 0 and deferred is 1, serialized as those digits; upfront is the
 * default.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoPagamentoOrcamento
    {
        [XmlEnum("0")]
        [Description("Pagamento à Vista")]
        ipVista = 0,

        [XmlEnum("1")]
        [Description("Pagamento à Prazo")]
        ipPrazo = 1,
    }
}
