/*
 * File profile letters A, B and C, numbered from zero, with display labels.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum IndPerfilArquivo
    {
        [Description("Perfil A")]
        A = 0,
        [Description("Perfil B")]
        B = 1,
        [Description("Perfil C")]
        C = 2
    }
}
