/*
 * Declares a factory that takes a bank code string and returns the Pix strategy for that bank.
 */
namespace MelbeTro.Domain.Interfaces.Application.Cobranca
{
    public interface IBancoEmissorFactory
    {
        IServicoPixStrategy CriarBancoEmissorPix(string CodigoBanco);
    }
}
