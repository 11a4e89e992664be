/*
 * Help desk system in use, one of four integrations numbered 1 to 4, with display names.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum SistemaHelpDesk
    {
        [Description("Octadesk")]
        OctaDesk = 1,
        [Description("Softdesk")]
        SoftDesk = 2,
        [Description("Gestor unificado")]
        GestorUnificado = 3,
        [Description("Gestor API")]
        GestorAPI = 4
    }
}
