/*
 * Notification severity, rising from information (1) through warning to error (3).
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum NotificacaoTipo
    {
        [Description("Informação")]
        Informacao = 1,
        [Description("Alerta")]
        Alerta = 2,
        [Description("Erro")]
        Erro = 3
    }
}
