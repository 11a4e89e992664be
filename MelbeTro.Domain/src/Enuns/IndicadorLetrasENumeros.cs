/*
 * Allowed characters: letters (1), digits (2) or both (3); Ambos equals SomenteLetras |
 * SomenteNumeros.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum IndicadorLetrasENumeros
    {
        [Description("Letras")]
        SomenteLetras = 1,
        [Description("Numeros")]
        SomenteNumeros = 2,
        [Description("Ambos")]
        Ambos = 3
    }
}
