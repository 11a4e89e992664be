/*
 * Recipient's ICMS registration status; the values 1, 2 and 9 are also the digits XmlSerializer
 * writes, so 3 to 8 are unused.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoIndIEDest
    {
        [XmlEnum("1")]
        [Description("Contribuinte ICMS")]
        tdContribuinte = 1,

        [XmlEnum("2")]
        [Description("Contribuinte Isento de Inscrição no Cadastro de Contribuintes do ICMS")]
        tdIsento = 2,

        [XmlEnum("9")]
        [Description("Não Contribuinte")]
        tdNãocontribuinte = 9,
    }
}
