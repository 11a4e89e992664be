using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    /// <summary>
    /// EmDigitacao is 0, so an unset status reads as EmDigitacao. The other values run from 1 to 7;
    /// Emitindo is a document sent to SEFAZ whose answer has not come back yet.
    /// </summary>
    public enum StatusNFe
    {
        [Description("Em Digitação")]
        EmDigitacao = 0,
        [Description("Autorizada")]
        Autorizada = 1,
        [Description("Cancelada")]
        Cancelada = 2,
        [Description("Denegada")]
        Denegada = 3,
        [Description("Rejeitada")]
        Rejeitada = 4,
        [Description("Contingência")]
        Contingencia = 5,
        [Description("Inutilizada")]
        Inutilizado = 6,
        [Description("Emitindo")]
        Emitindo = 7
    }
}
