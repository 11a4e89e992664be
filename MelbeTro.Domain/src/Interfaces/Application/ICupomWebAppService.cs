/*
 * Declares generating bytes from a chaveNFe, generic over three types that must be classes.
 */
namespace MelbeTro.Domain.Interfaces.Application
{
    public interface ICupomWebAppService<TDocument, TWriter, TImage> where TDocument : class where TWriter : class where TImage : class
    {
        byte[] Gerar(string chaveNFe);
    }
}
