namespace MelbeTro.Domain.Interfaces.Application
{
    /// <summary>
    /// TributacaoIbsCbsAppService only hands its rows to the PDV sync (DownloadDados, from EntidadeDownloadAppService).
    /// </summary>
    public interface ITributacaoIbsCbsAppService
    {
    }
}
