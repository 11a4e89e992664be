/*
 * Lists the status history of the orders of one location, with each order's entries from oldest to
 * newest. Filters arrive as a dynamic list, and only codigoPedido adds a clause; its value goes
 * into a parameter list whose positions match the {n} placeholders. Rows come from a repository on
 * a new context and are mapped to report DTOs. When nothing matches, RetornarSquema's single blank
 * row is returned instead.
 */
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.Reports;
using MelbeTro.Domain.Interfaces.Application.Reports;

namespace MelbeTro.Application.Reports
{
    public partial class PedidoHistoricoRptAppService : IPedidoHistoricoRptAppService
    {
        /// <summary>
        /// Status history of the orders of one location; the filter "codigoPedido" keeps one order.
        /// </summary>
        public IQueryable<RetornoPedidoHistoricoRptDTO> Listar(long codigoLocal, dynamic filtros)
        {
            var repositorio = new RepositoryBase<PedidoHistoricoRptDTO>(new MelbeTroContext());
            var parametros = new List<object> { codigoLocal };
            var clausulas = "";

            foreach (var item in filtros)
            {
                if (!string.IsNullOrEmpty((string)item.nome) && (string)item.nome == "codigoPedido")
                {
                    parametros.Add((long)item.model.Value);
                    // Placeholders are numbered from the list size after the Add, so the first
                    // codigoPedido filter becomes {1}, behind the location at {0}.
                    clausulas += " and (PedidoHistorico.ped_id = {" + (parametros.Count - 1) + "}) ";
                }
            }

            // The order by is appended after the filter clauses so it stays at the end of the
            // statement; sorting by ped_id and then peh_datahora keeps each order's entries
            // together and in time order.
            var sql = @" select PedidoHistorico.ped_id, PedidoHistorico.stp_id, StatusPedido.stp_descricao, PedidoHistorico.usu_id,
                         PedidoHistorico.peh_datahora, PedidoHistorico.peh_observacao
                         from PedidoHistorico
                         inner join Pedido on (Pedido.ped_id = PedidoHistorico.ped_id)
                         inner join StatusPedido on (StatusPedido.stp_id = PedidoHistorico.stp_id)
                         where Pedido.loc_id = {0}" + clausulas + " order by PedidoHistorico.ped_id, PedidoHistorico.peh_datahora";

            var linhas = new List<RetornoPedidoHistoricoRptDTO>();
            foreach (var item in repositorio.ComandoSql(sql, parametros))
            {
                linhas.Add(new RetornoPedidoHistoricoRptDTO
                {
                    codigo_Pedido = item.ped_id,
                    codigo_Status_Pedido = item.stp_id,
                    descricao_Status_Pedido = item.stp_descricao,
                    data_Hora_Historico = item.peh_datahora,
                    observacao_Historico = item.peh_observacao
                });
            }

            return linhas.Count == 0 ? RetornarSquema() : linhas.AsQueryable();
        }

        public IQueryable<RetornoPedidoHistoricoRptDTO> RetornarSquema()
        {
            return new List<RetornoPedidoHistoricoRptDTO>() { new RetornoPedidoHistoricoRptDTO() }.AsQueryable();
        }
    }
}
