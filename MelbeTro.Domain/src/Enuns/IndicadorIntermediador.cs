/*
 * Whether a sale went through a third-party site or marketplace (1) or not (0), with XML text 0 or
 * 1 and a default of no intermediary.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum IndicadorIntermediador
    {
        [XmlEnum("0"), Description("Sem Intermediador (Em site ou plataforma própia)")]
        indSemIntermediador = 0,
        [XmlEnum("1"), Description("Operação em site ou plataforma de terceiros (Intermediador/Marketplace)")]
        indComIntermediador = 1,
    }
}
