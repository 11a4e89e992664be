namespace MelbeTro.Domain.Interfaces.Application
{
    /// <summary>
    /// BandeiraCartaoIntegracaoAppService only hands its rows to the PDV sync (DownloadDados, from EntidadeDownloadAppService).
    /// </summary>
    public interface IBandeiraCartaoIntegracaoAppService
    {
    }
}
