/*
 * Vehicle colour codes 1 to 16, each labelled with its colour name in Description.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum CodigoCorDenatram
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 names no colour and Enum.IsDefined rejects
        /// it.
        /// </summary>
        [Description("Amarelo")] Amarelo = 1,
        [Description("Azul")] Azul = 2,
        [Description("Bege")] Bege = 3,
        [Description("Branca")] Branca = 4,
        [Description("Cinza")] Cinza = 5,
        [Description("Dourada")] Dourada = 6,
        [Description("Grena")] Grena = 7,
        [Description("Laranja")] Laranja = 8,
        [Description("Marrom")] Marrom = 9,
        [Description("Prata")] Prata = 10,
        [Description("Preta")] Preta = 11,
        [Description("Rosa")] Rosa = 12,
        [Description("Roxo")] Roxo = 13,
        [Description("Verde")] Verde = 14,
        [Description("Vermelha")] Vermelha = 15,
        /// <summary>
        /// Fantasia closes the list at 16.
        /// </summary>
        [Description("Fantasia")] Fantasia = 16
    }
}
