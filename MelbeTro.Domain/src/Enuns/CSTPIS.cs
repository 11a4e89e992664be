/*
 * PIS situation codes with the same integer values and XML strings as CSTCOFINS, differing only in
 * the member prefix, so an integer cast between the two keeps the code.
 */
using System.Xml.Serialization;
namespace MelbeTro.Domain.Enuns
{
    public enum CSTPIS
    {
        /// <summary>
        /// The XmlEnum string keeps two digits, so pis01 is written "01" even though its numeric
        /// value is 1.
        /// </summary>
        [XmlEnum("01")]
        pis01 = 1,
        [XmlEnum("02")]
        pis02 = 2,
        [XmlEnum("03")]
        pis03 = 3,
        [XmlEnum("04")]
        pis04 = 4,
        [XmlEnum("05")]
        pis05 = 5,
        [XmlEnum("06")]
        pis06 = 6,
        [XmlEnum("07")]
        pis07 = 7,
        [XmlEnum("08")]
        pis08 = 8,
        [XmlEnum("09")]
        pis09 = 9,
        /// <summary>
        /// After 09 the next code is 49, so the integers in between match no member.
        /// </summary>
        [XmlEnum("49")]
        pis49 = 49,
        [XmlEnum("50")]
        pis50 = 50,
        [XmlEnum("51")]
        pis51 = 51,
        [XmlEnum("52")]
        pis52 = 52,
        [XmlEnum("53")]
        pis53 = 53,
        [XmlEnum("54")]
        pis54 = 54,
        [XmlEnum("55")]
        pis55 = 55,
        [XmlEnum("56")]
        pis56 = 56,
        [XmlEnum("60")]
        pis60 = 60,
        [XmlEnum("61")]
        pis61 = 61,
        [XmlEnum("62")]
        pis62 = 62,
        [XmlEnum("63")]
        pis63 = 63,
        [XmlEnum("64")]
        pis64 = 64,
        [XmlEnum("65")]
        pis65 = 65,
        [XmlEnum("66")]
        pis66 = 66,
        [XmlEnum("67")]
        pis67 = 67,
        [XmlEnum("70")]
        pis70 = 70,
        [XmlEnum("71")]
        pis71 = 71,
        [XmlEnum("72")]
        pis72 = 72,
        [XmlEnum("73")]
        pis73 = 73,
        [XmlEnum("74")]
        pis74 = 74,
        [XmlEnum("75")]
        pis75 = 75,
        /// <summary>
        /// 98 and 99 close the list, and XmlSerializer rejects any code string not listed here when
        /// it reads.
        /// </summary>
        [XmlEnum("98")]
        pis98 = 98,
        [XmlEnum("99")]
        pis99 = 99
    }
}
