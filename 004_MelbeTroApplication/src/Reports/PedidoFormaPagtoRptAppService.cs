using MelbeTro.Domain.DTO.Reports;
using MelbeTro.Domain.Interfaces.Application.Reports;

namespace MelbeTro.Application.Reports
{
    public partial class PedidoFormaPagtoRptAppService : IPedidoFormaPagtoRptAppService
    {
    }
}
