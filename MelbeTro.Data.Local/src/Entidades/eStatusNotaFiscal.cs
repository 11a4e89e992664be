/*
 * Invoice states matching StatusNotaFiscalPdv, plus Aguardando_Envio at 7.
 */
namespace MelbeTro.Data.Local.Entidades
{
    public enum eStatusNotaFiscal
    {
        EmDigitacao = 0,
        Autorizada = 1,
        Cancelada = 2,
        Denegada = 3,
        Rejeitada = 4,
        Contingencia = 5,
        Inutilizado = 6,
        Aguardando_Envio = 7
    }
}
