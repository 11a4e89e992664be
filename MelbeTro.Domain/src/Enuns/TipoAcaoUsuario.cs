/*
 * User action kinds, which are include, change and delete, numbered 1 to 3 with Portuguese labels.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoAcaoUsuario
    {
        [Description("Inclusão")]
        Inclusao = 1,

        [Description("Alteração")]
        Alteracao = 2,

        [Description("Exclusão")]
        Exclusao = 3
    }
}
