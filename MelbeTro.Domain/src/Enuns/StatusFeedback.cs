/*
 * Feedback rating: positive (1) or negative (2). There is no zero member.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum StatusFeedback
    {
        [Description("Positivo")]
        Positivo = 1,
        [Description("Negativo")]
        Negativo = 2
    }
}
