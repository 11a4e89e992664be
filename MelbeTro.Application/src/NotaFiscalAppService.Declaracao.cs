using MelbeTro.Domain.Interfaces.Application;

namespace MelbeTro.Application
{
    public partial class NotaFiscalAppService : EntidadeDownloadAppService, INotaFiscalAppService
    {
    }
}
