namespace MelbeTro.Domain.Interfaces.Application
{
    /// <summary>
    /// RecebimentoCartaoParcelaAppService only hands its rows to the PDV sync (DownloadDados, from EntidadeDownloadAppService).
    /// </summary>
    public interface IRecebimentoCartaoParcelaAppService
    {
    }
}
