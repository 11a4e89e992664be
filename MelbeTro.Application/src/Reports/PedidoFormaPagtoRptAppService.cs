/*
 * Lists the payment methods recorded against the orders of one location as report DTOs. Listar
 * turns the dynamic filter list into extra WHERE clauses and keeps their values in a parameter
 * list whose positions match the {n} placeholders in the SQL. It runs the query through a
 * repository on a new context, maps each row, and swaps an empty result for the single default row
 * from RetornarSquema.
 */
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO.Reports;
using MelbeTro.Domain.Interfaces.Application.Reports;

namespace MelbeTro.Application.Reports
{
    public partial class PedidoFormaPagtoRptAppService : IPedidoFormaPagtoRptAppService
    {
        /// <summary>
        /// Payment methods of the orders of one location; the filter "codigoPedido" keeps one order.
        /// </summary>
        public IQueryable<RetornoPedidoFormaPagtoRptDTO> Listar(long codigoLocal, dynamic filtros)
        {
            var repositorio = new RepositoryBase<PedidoFormaPagtoRptDTO>(new MelbeTroContext());
            // The location id always sits at index 0, matching the {0} in the base WHERE clause.
            var parametros = new List<object> { codigoLocal };
            var clausulas = "";

            foreach (var item in filtros)
            {
                // Each entry needs a string nome, and for codigoPedido a model.Value that casts to
                // long; other names are ignored, and a failed dynamic cast throws at run time.
                if (!string.IsNullOrEmpty((string)item.nome) && (string)item.nome == "codigoPedido")
                {
                    parametros.Add((long)item.model.Value);
                    // The index is read after the Add, so the first order filter becomes {1}; a
                    // second codigoPedido filter adds {2} with another AND, and two different ids
                    // then match nothing.
                    clausulas += " and (PedidoFormaPgto.ped_id = {" + (parametros.Count - 1) + "}) ";
                }
            }

            // coalesce gives cpg_id 0 when a payment has no condition, while the left join leaves
            // cpg_descricao null.
            var sql = @" select PedidoFormaPgto.ped_id, PedidoFormaPgto.fpg_id, FormaPagamento.fpg_descricao,
                         coalesce(PedidoFormaPgto.cpg_id, 0) as cpg_id, CondicaoPagamento.cpg_descricao, PedidoFormaPgto.pfp_valor
                         from PedidoFormaPgto
                         inner join Pedido on (Pedido.ped_id = PedidoFormaPgto.ped_id)
                         inner join FormaPagamento on (FormaPagamento.fpg_id = PedidoFormaPgto.fpg_id)
                         left join CondicaoPagamento on (CondicaoPagamento.cpg_id = PedidoFormaPgto.cpg_id)
                         where Pedido.loc_id = {0}" + clausulas;

            var linhas = new List<RetornoPedidoFormaPagtoRptDTO>();
            foreach (var item in repositorio.ComandoSql(sql, parametros))
            {
                linhas.Add(new RetornoPedidoFormaPagtoRptDTO
                {
                    codigo_Pedido = item.ped_id,
                    codigo_Forma_Pagamento = item.fpg_id,
                    descricao_Forma_Pagamento = item.fpg_descricao,
                    codigo_Condicao_Pagamento = item.cpg_id,
                    descricao_Condicao_Pagamento = item.cpg_descricao,
                    valor_Pago = item.pfp_valor
                });
            }

            return linhas.Count == 0 ? RetornarSquema() : linhas.AsQueryable();
        }

        public IQueryable<RetornoPedidoFormaPagtoRptDTO> RetornarSquema()
        {
            return new List<RetornoPedidoFormaPagtoRptDTO>() { new RetornoPedidoFormaPagtoRptDTO() }.AsQueryable();
        }
    }
}
