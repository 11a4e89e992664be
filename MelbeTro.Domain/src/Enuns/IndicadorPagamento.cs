/*
 * Payment timing written to XML as 0 for cash and 1 for installments, the same as the values, so
 * the default is cash.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum IndicadorPagamento
    {
        [XmlEnum("0"), Description("Pagamento à Vista")]
        ipVista = 0,
        [XmlEnum("1"), Description("Pagamento à Prazo")]
        ipPrazo = 1
    }
}
