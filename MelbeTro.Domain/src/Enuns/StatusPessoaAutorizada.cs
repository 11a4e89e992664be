/*
 * Two authorization states; autorizado is 0, so it is also the default value.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum StatusPessoaAutorizada
    {
        [Description("Autorizado")]
        autorizado = 0,

        [Description("Não Autorizado")]
        naoAutorizado = 1
    }
}
