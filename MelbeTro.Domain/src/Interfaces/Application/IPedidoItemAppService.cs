/*
 * Declares two DTO listings of one order's items, scoped by company and location. One is shaped
 * for duplicating the order and the other as a plain item list.
 */
using MelbeTro.Domain.DTO;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IPedidoItemAppService
    {
        IQueryable<PedidoItemDTO> ListarItensPedidoADuplicar(int codigoEmpresa, long codigoLocal, long codigoPedido);
        IQueryable<ListaPedidoItemDTO> ListarItensPedido(int codigoEmpresa, long codigoLocal, long codigoPedido);
    }
}
