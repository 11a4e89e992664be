/*
 * Destination of an operation: in-state, interstate or abroad, written to XML as the digits 1 to 3
 * that equal each value.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Destino da Operação
    /// </summary>
    public enum DestinoOperacao
    {
        [XmlEnum("1"), Description("Estadual")]
        doInterna = 1,
        [XmlEnum("2"), Description("Interestadual")]
        doInterestadual = 2,
        [XmlEnum("3"), Description("Exterior")]
        doExterior = 3
    }
}
