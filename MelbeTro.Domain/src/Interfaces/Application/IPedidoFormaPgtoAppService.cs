namespace MelbeTro.Domain.Interfaces.Application
{
    /// <summary>
    /// PedidoFormaPgtoAppService only hands its rows to the PDV sync (DownloadDados, from EntidadeDownloadAppService).
    /// </summary>
    public interface IPedidoFormaPgtoAppService
    {
    }
}
