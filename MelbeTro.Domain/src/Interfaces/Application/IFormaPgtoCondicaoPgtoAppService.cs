namespace MelbeTro.Domain.Interfaces.Application
{
    /// <summary>
    /// FormaPgtoCondicaoPgtoAppService only hands its rows to the PDV sync (DownloadDados, from EntidadeDownloadAppService).
    /// </summary>
    public interface IFormaPgtoCondicaoPgtoAppService
    {
    }
}
