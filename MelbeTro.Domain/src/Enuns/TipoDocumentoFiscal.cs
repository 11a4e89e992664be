/*
 * Fiscal document kinds NFCe, SAT and ECF, implicitly numbered 0 to 2 in declaration order.
 */
namespace MelbeTro.Domain.Enuns
{
    public enum TipoDocumentoFiscal
    {
        NFCe,
        SAT,
        ECF
    }
}
