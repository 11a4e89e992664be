using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Tipo de ente governamental.
    /// </summary>
    public enum TpEnteGov
    {
        /// <summary>
        /// The XmlEnum text, not the member name, is what the XML serializer writes and reads.
        /// </summary>
        [XmlEnum("1")]
        [Description("União")]
        uniao = 1,

        [XmlEnum("2")]
        [Description("Estado")]
        estado = 2,

        [XmlEnum("3")]
        [Description("Distrito Federal")]
        distritoFederal = 3,

        /// <summary>
        /// This member serializes as "4", like its siblings. XML holding "4" maps
        /// back to municipal.
        /// </summary>
        [Description("Municipal")]
        [XmlEnum("4")]
        municipal = 4
    }
}
