/*
 * Issue-form codes whose values equal the digit that opens each Description.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum BoletoFormaEmissao
    {
        [Description("1 - Banco Emite")]
        BancoEmite = 1,
        [Description("2 - Cliente  Emite")]
        ClienteEmite = 2,
        [Description("3 - Banco Pré-emite e Cliente Complementa")]
        BancoPreEmite = 3,
        [Description("4 - Banco Reemite")]
        BancoReemite = 4,
        [Description("5 - Banco Não Reemite")]
        BancoNaoReemite = 5,
        /// <summary>
        /// No member has the value 6 because the sequence jumps from 5 to 7, so Enum.IsDefined
        /// returns false for 6.
        /// </summary>
        [Description("7 - Banco Emitente - Aberta")]
        BancoEmiteAberta = 7,
        [Description("8 - Banco Emitente - Auto-envelopável")]
        BancoEmiteEnvelopavel = 8
    }
}
