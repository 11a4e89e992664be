/*
 * Document situation codes 0 to 8; the default 0 is a regular document, and the late-filed
 * variants are 1, 3 and 7.
 */
namespace MelbeTro.Domain.Enuns
{
    public enum IndCodSitDoc
    {
        DocumentoRegular = 0,
        DocumentoRegularExtemporaneo = 1,
        DocumentoCancelado = 2,
        DocumentoCanceladoExtemporaneo = 3,
        DFeDenegado = 4,
        DFeInutilizado = 5,
        DocumentoFiscalComplementar = 6,
        DocumentoFiscalComplementarExtemporaneo = 7,
        DocumentoFiscalRegimeEspecial = 8
    }
}
