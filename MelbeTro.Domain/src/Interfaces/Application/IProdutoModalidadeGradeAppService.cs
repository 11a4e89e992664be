namespace MelbeTro.Domain.Interfaces.Application
{
    /// <summary>
    /// ProdutoModalidadeGradeAppService only hands its rows to the PDV sync (DownloadDados, from EntidadeDownloadAppService).
    /// </summary>
    public interface IProdutoModalidadeGradeAppService
    {
    }
}
