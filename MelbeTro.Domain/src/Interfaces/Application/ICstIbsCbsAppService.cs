namespace MelbeTro.Domain.Interfaces.Application
{
    /// <summary>
    /// CstIbsCbsAppService only hands its rows to the PDV sync (DownloadDados, from EntidadeDownloadAppService).
    /// </summary>
    public interface ICstIbsCbsAppService
    {
    }
}
