/*
 * IBS/CBS situation codes mapped to three-digit XML strings through XmlEnum, each with a
 * Description label. The integer value equals the code read as a number, so Cst010 is 10 and
 * Cst200 is 200, while the leading zeros exist only in the XML text.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Arquivo xsd no caminho "\Gestor2305.git\Produtos\webservice_nfe\RTC_052_XML_v1.30"
    /// Foi necessário detalhar o enum por causa do trecho com a palavra "type".
    /// </summary>
    public enum CSTIBSCBS
    {
        /// <summary>
        /// Cst000 holds 0, the enum default, so an unset field of this type serializes as "000".
        /// </summary>
        [XmlEnum("000")]
        [Description("Tributação integral")]
        Cst000 = 0,
        [XmlEnum("010")]
        [Description("Tributação com alíquotas uniformes")]
        Cst010 = 10,
        [XmlEnum("011")]
        [Description("Tributação com alíquotas uniformes reduzidas")]
        Cst011 = 11,
        /// <summary>
        /// Values jump from 11 to 200, so casting any integer in between gives an undefined member
        /// with no XmlEnum mapping.
        /// </summary>
        [XmlEnum("200")]
        [Description("Alíquota reduzida")]
        Cst200 = 200,
        [XmlEnum("220")]
        [Description("Alíquota fixa")]
        Cst220 = 220,
        [XmlEnum("221")]
        [Description("Alíquota fixa Proporcional")]
        Cst221 = 221,
        [XmlEnum("222")]
        [Description("Redução de Base de Cálculo")]
        Cst222 = 222,
        [XmlEnum("400")]
        [Description("Isenção")]
        Cst400 = 400,
        [XmlEnum("410")]
        [Description("Imunidade e não incidência")]
        Cst410 = 410,
        [XmlEnum("510")]
        [Description("Diferimento")]
        Cst510 = 510,
        [XmlEnum("515")]
        [Description("Diferimento com Redução de Alíquota")]
        Cst515 = 515,
        [XmlEnum("550")]
        [Description("Suspensão")]
        Cst550 = 550,
        [XmlEnum("620")]
        [Description("Tributação Monofásica")]
        Cst620 = 620,
        [XmlEnum("800")]
        [Description("Transferência de crédito")]
        Cst800 = 800,
        [XmlEnum("810")]
        [Description("Ajustes de IBS na ZFM")]
        Cst810 = 810,
        [XmlEnum("811")]
        [Description("Ajustes")]
        Cst811 = 811,
        [XmlEnum("820")]
        [Description("Tributação em declaração de regime específico")]
        Cst820 = 820,
        /// <summary>
        /// The trailing comma after the last member is allowed in C# and adds no value.
        /// </summary>
        [XmlEnum("830")]
        [Description("Exclusão da Base de Cálculo")]
        Cst830 = 830,
    }
}
