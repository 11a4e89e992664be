/*
 * Declares EFD ICMS IPI generation that returns a string built from dynamic input.
 */
namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IEfdIcmsIpiAppService
    {
        string GerarEfdIcmsIpi(int codigoEmpresa, dynamic spedFiscal);
    }
}
