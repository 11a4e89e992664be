namespace MelbeTro.Domain.Interfaces.Application
{
    /// <summary>
    /// ParcelamentoAppService only hands its rows to the PDV sync (DownloadDados, from EntidadeDownloadAppService).
    /// </summary>
    public interface IParcelamentoAppService
    {
    }
}
