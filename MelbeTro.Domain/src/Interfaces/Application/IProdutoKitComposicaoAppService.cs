namespace MelbeTro.Domain.Interfaces.Application
{
    /// <summary>
    /// ProdutoKitComposicaoAppService only hands its rows to the PDV sync (DownloadDados, from EntidadeDownloadAppService).
    /// </summary>
    public interface IProdutoKitComposicaoAppService
    {
    }
}
