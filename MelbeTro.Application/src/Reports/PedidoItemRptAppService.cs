/*
 * Produces the item lines of the orders at one location for a report, optionally narrowed to a
 * single order. Listar builds the SQL text from the two ids, runs it through a repository on a new
 * context, and copies each PedidoItem row field by field into a report DTO. The DTO covers
 * quantities, prices, costs, purchase-order references and the ICMS, ICMS-ST and IPI tax values.
 * RetornarSquema supplies a one-row default list, which Listar returns when the query finds no
 * items.
 */
using System;
using System.Linq;
using MelbeTro.Domain.DTO.Reports;
using MelbeTro.Domain.Interfaces.Application.Reports;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;

namespace MelbeTro.Application.Reports
{
    public class PedidoItemRptAppService : IPedidoItemRptAppService
    {
        /// <summary>
        /// Lists the items of every order at the given location, or of one order when codigoPedido
        /// is given.
        /// </summary>
        public IQueryable<RetornoPedidoItemRptDTO> Listar(long codigoLocal, long? codigoPedido = null)
        {
            // Each call builds its own context and repository, and nothing is shared between
            // calls.
            RepositoryBase<PedidoItemRptDTO> rep = new RepositoryBase<PedidoItemRptDTO>(new MelbeTroContext());

            // Both ids are numeric and concatenated into the SQL text; the inner join drops items
            // whose order is missing.
            string strSelect =
                         @" select PedidoItem.ped_id, PedidoItem.pro_id, PedidoItem.pdi_quantidade, PedidoItem.pdi_valorunitario, PedidoItem.pdi_valoracrescimo, PedidoItem.pdi_valordesconto, 
                         PedidoItem.pdi_valortotal, PedidoItem.pdi_custoatual, PedidoItem.pdi_customedio, PedidoItem.pdi_nroordemcompra, PedidoItem.pdi_nroitemordemcompra, 
                         PedidoItem.pdi_basecalculoicms, PedidoItem.pdi_percentualicms, PedidoItem.pdi_valoricms, PedidoItem.pdi_basecalculoicmsst, PedidoItem.pdi_percentualicmsst, PedidoItem.pdi_valoricmsst, 
                         PedidoItem.pdi_basecalculoipi, PedidoItem.pdi_percentualipi, PedidoItem.pdi_valoripi, PedidoItem.pdi_ncm, PedidoItem.pdi_valorfrete, 
                         PedidoItem.pdi_valorseguro, PedidoItem.pdi_valoroutrasdespesas, PedidoItem.pdi_observacao
                         from PedidoItem
                         inner join Pedido on (PedidoItem.ped_id = Pedido.ped_id)
                         where Pedido.loc_id = " + codigoLocal.ToString();
            // A null codigoPedido leaves the location filter alone, so every order of that
            // location is included.
            if (codigoPedido != null)
            {
                // The order filter is ANDed onto the location filter, so an order from another
                // location gives no rows; for example, codigoLocal 5 and codigoPedido 12 end the
                // query with "where Pedido.loc_id = 5 and PedidoItem.ped_id = 12".
                strSelect = strSelect + " and PedidoItem.ped_id = " + codigoPedido.ToString();
            }
            // The rows are copied into an in-memory list below, so the IQueryable returned wraps
            // that list and not the SQL query.
            var result = rep.ComandoSql(strSelect);
            var listRetorno = new System.Collections.Generic.List<RetornoPedidoItemRptDTO>();

            foreach (var item in result)
            {
                var retornoItem = new RetornoPedidoItemRptDTO();

                // Each selected column is copied to its matching DTO property with no computation,
                // so valor_Total is the stored pdi_valortotal and not a sum worked out from the
                // unit, surcharge and discount values; a column added to the SELECT needs its own
                // line here to reach the report.
                retornoItem.codigo_Pedido = item.ped_id;
                retornoItem.codigo_Produto = item.pro_id;
                retornoItem.quantidade = item.pdi_quantidade;
                retornoItem.valor_Unitario = item.pdi_valorunitario;
                retornoItem.valor_Acrescimo = item.pdi_valoracrescimo;
                retornoItem.valor_Desconto = item.pdi_valordesconto;
                retornoItem.valor_Total = item.pdi_valortotal;
                retornoItem.custo_Atual = item.pdi_custoatual;
                retornoItem.custo_Medio = item.pdi_customedio;
                retornoItem.numero_Ordem_Compra = item.pdi_nroordemcompra;
                retornoItem.numero_Item_Ordem_Compra = item.pdi_nroitemordemcompra;
                retornoItem.base_Calculo_Icms = item.pdi_basecalculoicms;
                retornoItem.percentual_Icms = item.pdi_percentualicms;
                retornoItem.valor_Icms = item.pdi_valoricms;
                retornoItem.base_Calculo_Icms_St = item.pdi_basecalculoicmsst;
                retornoItem.percentual_Icms_St = item.pdi_percentualicmsst;
                retornoItem.valor_Icms_St = item.pdi_valoricmsst;
                retornoItem.base_Calculo_Ipi = item.pdi_basecalculoipi;
                retornoItem.percentual_Ipi = item.pdi_percentualipi;
                retornoItem.valor_Ipi = item.pdi_valoripi;
                retornoItem.codigo_Ncm = item.pdi_ncm;
                retornoItem.codigo_Ncm_Ext = item.pdi_ncmext;
                retornoItem.valor_Frete = item.pdi_valorfrete;
                retornoItem.valor_Seguro = item.pdi_valorseguro;
                retornoItem.valor_Outras_Despesas = item.pdi_valoroutrasdespesas;
                retornoItem.observacao_Item = item.pdi_observacao;

                listRetorno.Add(retornoItem);
            }
            // With no items, a single blank row is returned so the report still has a row to bind
            // to.
            if (listRetorno.Count() == 0)
            {
                // Callers never get an empty sequence, so a result of one blank row can mean that
                // no items matched.
                return RetornarSquema();
            }
            return listRetorno.AsQueryable();
        }

        /// <summary>
        /// One all-default row, returned in place of an empty list.
        /// </summary>
        public IQueryable<RetornoPedidoItemRptDTO> RetornarSquema()
        {
            // The row's fields hold whatever the DTO's parameterless constructor gives them.
            return new System.Collections.Generic.List<RetornoPedidoItemRptDTO>() { new RetornoPedidoItemRptDTO() }.AsQueryable();
        }
    }
}
