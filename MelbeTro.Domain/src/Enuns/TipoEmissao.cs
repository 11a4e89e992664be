/*
 * How an electronic invoice is issued: normally or under one of several contingency modes. The
 * XmlEnum codes equal the values.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoEmissao
    {
        [XmlEnum("1"), Description("Emissão normal")]
        Normal = 1,
        [XmlEnum("2"), Description("Contingência FS-IA")]
        ContingenciaFSIA = 2,
        [XmlEnum("3"), Description("Contingência SCAN")]
        ContingenciaSCAN = 3,
        [XmlEnum("4"), Description("Contingência EPEC")]
        ContingenciaEPEC = 4,
        [XmlEnum("5"), Description("Contingência FS-DA")]
        Contigencia_FSDA = 5,
        [XmlEnum("6"), Description("Contingência SVC-AN")]
        ContingenciaSVCAN = 6,
        [XmlEnum("7"), Description("Contingência SVC-RS")]
        ContingenciaSVCRS = 7,
        /// <summary>
        /// Code 8 is unused, so ContingenciaOffLine (9) follows ContingenciaSVCRS (7). Code checks
        /// must not assume a continuous range.
        /// </summary>
        [XmlEnum("9"), Description("Contingência off-line da NFC-e")]
        ContingenciaOffLine = 9
    }
}
