/*
 * Help desk priority from 1 (low) to 4 (urgent). Higher values are more pressing.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum PrioridadeHelpDesk
    {
        [Description("Baixa")]
        Baixa = 1,
        [Description("Média")]
        Media = 2,
        [Description("Alta")]
        Alta = 3,
        [Description("Urgente")]
        Urgente = 4
    }
}
