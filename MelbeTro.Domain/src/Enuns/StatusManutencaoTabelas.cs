/*
 * Names the three table maintenance actions, which are include, change and delete, numbered 1 to
 * 3.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum StatusManutencaoTabelas
    {
        [Description("Incluir")]
        Incluir = 1,
        [Description("Alterar")]
        Alterar = 2,
        [Description("Excluir")]
        Excluir = 3
    }
}
