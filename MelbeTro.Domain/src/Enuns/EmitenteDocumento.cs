/*
 * Marks a document as self-issued (0, the default) or third-party issued (1).
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum EmitenteDocumento
    {
        [Description("Emissão Própria")]
        Propria = 0,
        [Description("Emissão Terceiros")]
        Terceiros = 1,
    }
}
