/*
 * Produces a byte array from chaveNFe and a sequenciaEvento number.
 */
using MelbeTro.Domain.DTO;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IImpressaoCceAppService
    {
        byte[] Gerar(string chaveNFe, int sequenciaEvento);
    }
}
