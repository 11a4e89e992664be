namespace MelbeTro.Domain.Interfaces.Application
{
    /// <summary>
    /// ClasseTributariaAppService only hands its rows to the PDV sync (DownloadDados, from EntidadeDownloadAppService).
    /// </summary>
    public interface IClasseTributariaAppService
    {
    }
}
