/*
 * Declares a company-scoped DTO listing of the items of one purchase order.
 */
using MelbeTro.Domain.DTO;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IOrdemCompraItemAppService
    {
        IQueryable<OrdemCompraItemDTO> ListarItensOrdemCompra(int codigoEmpresa, long codigoOrdemCompra);
    }
}
