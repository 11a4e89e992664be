/*
 * Lists electricity supply voltage groups. Each has a Description for display and an XmlEnum code
 * that XmlSerializer writes in place of the member name.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum GrupoTensaoEnergiaEletrica
    {
        /// <summary>
        /// The XML code is the enum value padded to two digits. For example, A1 = 1 is written as
        /// "01" and B4b = 14 as "14". New members need to follow the same pattern.
        /// </summary>
        [XmlEnum("01"), Description("A1 - Alta tensão (230kV ou mais)")]
        A1 = 1,
        [XmlEnum("02"), Description("A2 - Alta tensão (88 a 138kV)")]
        A2 = 2,
        [XmlEnum("03"), Description("A3 - Alta tensão (69kV)")]
        A3 = 3,
        [XmlEnum("04"), Description("A3a - Alta tensão (30kV a 44kV)")]
        A3a = 4,
        [XmlEnum("05"), Description("A4 - Alta tensão (2,3kV a 25kV)")]
        A4 = 5,
        [XmlEnum("06"), Description("AS - Alta tensão subterrâneo")]
        AS = 6,
        [XmlEnum("07"), Description("B1 - Residencial")]
        B1 = 7,
        /// <summary>
        /// B1BaixaRenda has the same B1 prefix in its Description, so only the text after the
        /// prefix tells it apart from B1.
        /// </summary>
        [XmlEnum("08"), Description("B1 - Residencial baixa renda")]
        B1BaixaRenda = 8,
        [XmlEnum("09"), Description("B2 - Rural")]
        B2 = 9,
        [XmlEnum("10"), Description("B2 - Cooperativa de eletrificação rural")]
        B2Cooperativa = 10,
        [XmlEnum("11"), Description("B2 - Serviço público de irrigação")]
        B2Irrigacao = 11,
        [XmlEnum("12"), Description("B3 - Demais classes")]
        B3 = 12,
        [XmlEnum("13"), Description("B4a - Iluminação pública - rede de distribuição")]
        B4a = 13,
        [XmlEnum("14"), Description("B4b - Iluminação pública - bulbo de lâmpada")]
        B4b = 14
    }
}
