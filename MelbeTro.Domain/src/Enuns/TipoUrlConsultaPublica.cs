/*
 * Which NFC-e public lookup address to use: the site URL (0, the default) or the QR-Code URL (1).
 */
using System.ComponentModel;

namespace MelbeTro.Domain.Enuns
{
    public enum TipoUrlConsultaPublica
    {
        [Description("Endereço para consulta da NFCe através do site")]
        UrlConsulta = 0,

        [Description("Endereço para consulta da NFCe através do QR-Code")]
        UrlQrCode = 1
    }
}
