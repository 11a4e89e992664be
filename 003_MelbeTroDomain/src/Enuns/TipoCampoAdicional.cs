using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// Starts at 1 and ends with Selecionar at 6, so an unset 0 matches no field type.
    /// </summary>
    public enum TipoCampoAdicional
    {
        [Description("Texto")]
        Texto = 1,

        [Description("Número")]
        Numero = 2,

        [Description("Valor Monetário")]
        ValorMonetario = 3,

        [Description("Data")]
        Data = 4,

        [Description("Marcador")]
        Marcador = 5,

        [Description("Selecionar")]
        Selecionar = 6
    }
}
