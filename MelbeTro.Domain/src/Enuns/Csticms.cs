/*
 * Maps ICMS tax-situation codes to the two-digit text that XmlSerializer writes and reads.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Código de Situação Tributária do ICMS
    /// </summary>
    public enum Csticms
    {
        /// <summary>
        /// The XML text is "00" while the integer is 0, so formatting the value as a number gives
        /// "0", not the serialized code.
        /// </summary>
        [XmlEnum("00"), Description("00")]
        Cst00 = 0,
        [XmlEnum("10"), Description("10")]
        Cst10 = 10,
        /// <summary>
        /// CstPart10 shares value and text with Cst10, so the two compare equal and a stored value
        /// cannot show which name was used; Cst41/CstRep41 and Cst90/CstPart90 work the same.
        /// </summary>
        [XmlEnum("10"), Description("10")]
        CstPart10 = 10,
        [XmlEnum("20"), Description("20")]
        Cst20 = 20,
        [XmlEnum("30"), Description("30")]
        Cst30 = 30,
        [XmlEnum("40"), Description("40")]
        Cst40 = 40,
        [XmlEnum("41"), Description("41")]
        Cst41 = 41,
        [XmlEnum("41"), Description("41")]
        CstRep41 = 41,
        [XmlEnum("50"), Description("50")]
        Cst50 = 50,
        [XmlEnum("51"), Description("51")]
        Cst51 = 51,
        [XmlEnum("60"), Description("60")]
        Cst60 = 60,
        [XmlEnum("70"), Description("70")]
        Cst70 = 70,
        [XmlEnum("90"), Description("90")]
        Cst90 = 90,
        [XmlEnum("90"), Description("90")]
        CstPart90 = 90
    }
}
