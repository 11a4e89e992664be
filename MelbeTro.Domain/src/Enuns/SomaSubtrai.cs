/*
 * Whether a value is added (1) or subtracted (2).
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelbeTro.Domain.Enuns
{
    public enum SomaSubtrai
    {
        [Description("Soma")]
        Soma = 1,
        [Description("Subtrai")]
        Subtrai = 2
    }
}
