/*
 * Contract for resolving a Pix bank strategy from a bank code.
 */
namespace MelbeTro.Domain.Interfaces.Application.Cobranca
{
    public interface IBancoEmissorFactory
    {
        IServicoPixStrategy CriarBancoEmissorPix(string codigoBanco);
    }
}
