/*
 * QR-code versions, each with a display text.
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum VersaoQrCode
    {
        /// <summary>
        /// Version 1 is stored as 100, not 1, so numeric order here does not follow version order.
        /// </summary>
        [Description("Versão 1.0 do QR-Code")]
        QrCodeVersao1 = 100,

        [Description("Versão 2.0 do QR-Code")]
        QrCodeVersao2 = 2,

        [Description("Versão 3.0 do QR-Code")]
        QrCodeVersao3 = 3
    }
}
