using MelbeTro.Domain.Interfaces.Application;

namespace MelbeTro.Application
{
    public partial class ListaPrecoAppService : EntidadeDownloadAppService, IListaPrecoAppService
    {
    }
}
