/*
 * Contract for order statuses per company: list all, active or inactive ones, fetch by code, add,
 * edit, delete, and edit the previous status.
 */
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using System.Linq;

namespace MelbeTro.Domain.Interfaces.Application
{
    public interface IStatusPedidoAppService
    {
        IQueryable<StatusPedido> Listar(int codigoEmpresa, string filtro = null);

        IQueryable<StatusPedido> ListarAtivos(int codigoEmpresa);

        IQueryable<StatusPedido> ListarInativos(int codigoEmpresa);

        StatusPedido ListarPorCodigo(long codigoStatus);

        /// <summary>
        /// Incluir, Editar and EditarStatusAnterior all take the company id plus a dynamic status
        /// payload.
        /// </summary>
        StatusPedido Incluir(int codigoEmpresa, dynamic statusPedido);

        StatusPedido Editar(int codigoEmpresa, dynamic statusPedido);

        bool Excluir(long codigoStatusPedido);

        /// <summary>
        /// Has the same signature as Editar.
        /// </summary>
        StatusPedido EditarStatusAnterior(int codigoEmpresa, dynamic statusPedido);

    }
}
