/*
 * Declares contract PDF generation as a byte array, generic over three document, writer and image
 * types that must be classes.
 */
namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IContratoMelbeTroAppService<TDocument, TWriter, TImage> where TDocument : class where TWriter : class where TImage : class
    {
        byte[] GerarPdfContrato(string codigoAceitacao, long localId, int planoId, int periodoAssinatura, string cnpj = null);
    }
}
