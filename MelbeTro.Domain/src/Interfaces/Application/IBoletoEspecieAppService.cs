namespace MelbeTro.Domain.Interfaces.Application
{
    /// <summary>
    /// BoletoEspecieAppService only hands its rows to the PDV sync (DownloadDados, from EntidadeDownloadAppService).
    /// </summary>
    public interface IBoletoEspecieAppService
    {
    }
}
