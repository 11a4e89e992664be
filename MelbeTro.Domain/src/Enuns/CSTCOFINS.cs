/*
 * COFINS situation codes for XML: XmlSerializer writes each member's two-digit XmlEnum string in
 * place of its name, so cofins01 appears as "01" while its integer value is 1.
 */
using System.Xml.Serialization;
namespace MelbeTro.Domain.Enuns
{
    public enum CSTCOFINS
    {
        /// <summary>
        /// Single-digit codes keep a leading zero only in the XML; the integer drops it, so
        /// (CSTCOFINS)5 and the text "05" are the same member.
        /// </summary>
        [XmlEnum("01")]
        cofins01 = 1,
        [XmlEnum("02")]
        cofins02 = 2,
        [XmlEnum("03")]
        cofins03 = 3,
        [XmlEnum("04")]
        cofins04 = 4,
        [XmlEnum("05")]
        cofins05 = 5,
        [XmlEnum("06")]
        cofins06 = 6,
        [XmlEnum("07")]
        cofins07 = 7,
        [XmlEnum("08")]
        cofins08 = 8,
        [XmlEnum("09")]
        cofins09 = 9,
        /// <summary>
        /// The values are not contiguous, since 10 to 48 and other gaps have no member, and
        /// XmlSerializer throws when it reads a code string that has no member here.
        /// </summary>
        [XmlEnum("49")]
        cofins49 = 49,
        [XmlEnum("50")]
        cofins50 = 50,
        [XmlEnum("51")]
        cofins51 = 51,
        [XmlEnum("52")]
        cofins52 = 52,
        [XmlEnum("53")]
        cofins53 = 53,
        [XmlEnum("54")]
        cofins54 = 54,
        [XmlEnum("55")]
        cofins55 = 55,
        [XmlEnum("56")]
        cofins56 = 56,
        [XmlEnum("60")]
        cofins60 = 60,
        [XmlEnum("61")]
        cofins61 = 61,
        [XmlEnum("62")]
        cofins62 = 62,
        [XmlEnum("63")]
        cofins63 = 63,
        [XmlEnum("64")]
        cofins64 = 64,
        [XmlEnum("65")]
        cofins65 = 65,
        [XmlEnum("66")]
        cofins66 = 66,
        [XmlEnum("67")]
        cofins67 = 67,
        [XmlEnum("70")]
        cofins70 = 70,
        [XmlEnum("71")]
        cofins71 = 71,
        [XmlEnum("72")]
        cofins72 = 72,
        [XmlEnum("73")]
        cofins73 = 73,
        [XmlEnum("74")]
        cofins74 = 74,
        [XmlEnum("75")]
        cofins75 = 75,
        [XmlEnum("98")]
        cofins98 = 98,
        [XmlEnum("99")]
        cofins99 = 99
    }
}
