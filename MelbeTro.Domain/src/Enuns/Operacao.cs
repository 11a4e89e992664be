/*
 * Kind of sale operation: other (0), dealership sale, direct billing to the final consumer, or
 * direct sale to large consumers. The XmlEnum codes match the values.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum Operacao
    {
        [XmlEnum("0"), Description("Outros")]
        Outros = 0,
        [XmlEnum("1"), Description("Venda concessionária")]
        VendaConcessionaria = 1,
        [XmlEnum("2"), Description("Faturamento direto para consumidor final")]
        FaturamentoDireto = 2,
        [XmlEnum("3"), Description("Venda direta para grandes consumidores")]
        VendaDireta = 3
    }
}
