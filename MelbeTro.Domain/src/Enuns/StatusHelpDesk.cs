/*
 * Lists help-desk ticket states, numbered 1 to 5, each with a Portuguese label in its Description
 * attribute.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum StatusHelpDesk
    {
        [Description("Novo")]
        Novo = 1,
        [Description("Em andamento")]
        EmAndamento = 2,
        [Description("Pendente")]
        Pendente = 3,
        [Description("Cancelado")]
        Cancelado = 4,
        [Description("Resolvido")]
        Resolvido = 5
    }
}
