/*
 * Help-desk user roles: administrator is 1, customer is 2 and attendant is 3.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoUsuarioHelpDesk
    {
        [Description("Administrador")]
        Administrador = 1,
        [Description("Cliente")]
        Cliente = 2,
        [Description("Atendente")]
        Atendente = 3
    }
}
