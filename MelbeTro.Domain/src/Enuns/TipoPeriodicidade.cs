/*
 * Recurrence periods numbered 1 to 4: weekly, fortnightly, monthly, or other.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoPeriodicidade
    {
        [Description("Semanal")]
        Semanal = 1,

        [Description("Quinzenal")]
        Quinzenal = 2,

        [Description("Mensal")]
        Mensal = 3,

        [Description("Outros")]
        Outros = 4
    }
}
