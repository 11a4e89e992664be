namespace MelbeTro.Domain.Interfaces.Application
{
    /// <summary>
    /// ParametrosLocalAppService only hands its rows to the PDV sync (DownloadDados, from EntidadeDownloadAppService).
    /// </summary>
    public interface IParametrosLocalAppService
    {
    }
}
