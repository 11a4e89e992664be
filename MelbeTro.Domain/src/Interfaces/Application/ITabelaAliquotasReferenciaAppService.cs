namespace MelbeTro.Domain.Interfaces.Application
{
    /// <summary>
    /// TabelaAliquotasReferenciaAppService only hands its rows to the PDV sync (DownloadDados, from EntidadeDownloadAppService).
    /// </summary>
    public interface ITabelaAliquotasReferenciaAppService
    {
    }
}
