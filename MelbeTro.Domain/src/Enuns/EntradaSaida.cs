/*
 * Direction of a movement; no member is 0, so default(EntradaSaida) has no name.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum EntradaSaida
    {
        [Description("Saida")]
        Saida = 1,
        [Description("Entrada")]
        Entrada = 2,
    }
}
