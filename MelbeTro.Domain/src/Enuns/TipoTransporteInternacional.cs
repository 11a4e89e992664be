/*
 * International transport route, from sea (1) to towing (13). XmlSerializer writes the number as
 * text; for example, Courier is written as "11".
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoTransporteInternacional
    {
        [XmlEnum("1"), Description("Marítima")]
        Maritima = 1,
        [XmlEnum("2"), Description("Fluvial")]
        Fluvial = 2,
        [XmlEnum("3"), Description("Lacustre")]
        Lacustre = 3,
        [XmlEnum("4"), Description("Aérea")]
        Aerea = 4,
        [XmlEnum("5"), Description("Postal")]
        Postal = 5,
        [XmlEnum("6"), Description("Ferroviária")]
        Ferroviaria = 6,
        [XmlEnum("7"), Description("Rodoviária")]
        Rodoviaria = 7,
        [XmlEnum("8"), Description("Conduto / rede de transmissão")]
        Conduto = 8,
        [XmlEnum("9"), Description("Meios próprios")]
        MeiosProprios = 9,
        /// <summary>
        /// Ficta is the fictitious entry or exit route, code 10. It sits between the physical
        /// routes and the courier, hand-carried and towing codes.
        /// </summary>
        [XmlEnum("10"), Description("Entrada / saída ficta")]
        Ficta = 10,
        [XmlEnum("11"), Description("Courier")]
        Courier = 11,
        [XmlEnum("12"), Description("Em mãos")]
        EmMaos = 12,
        [XmlEnum("13"), Description("Por reboque")]
        PorReboque = 13
    }
}
