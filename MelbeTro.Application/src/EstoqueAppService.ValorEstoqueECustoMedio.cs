/*
 * Reports on and calculates from the stock records in ProdutoEstoque. Two report methods run raw
 * SQL that rebuilds each product's quantity from its latest type 2 or 3 record plus later
 * invoice-linked entries and exits: one lists products, the other totals value per product group.
 * ListarEstoqueGradesProdutos lists variant stock with open orders, consignment and sale price,
 * then runs one more query per variant for its grid attributes. CalcularCustoMedio and
 * calcularCustoUltimaCompra turn invoice-line amounts into a new weighted average cost and a
 * per-purchase unit cost, and under regime 1 both leave PIS and COFINS out. AlterarInventario
 * edits a single stock record and saves it on a context of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Repositories;

namespace MelbeTro.Application
{
    public partial class EstoqueAppService : IEstoqueAppService
    {

        /// <summary>
        /// Returns one row per company product that has at least one stock record at codigoLocal,
        /// with its computed quantity and the average cost of its latest type 2 or 3 record.
        /// </summary>
        public IEnumerable<ValorEstoqueLocalDTO> ValorEstoqueLocal(int codigoEmpresa, long codigoLocal)
        {
            // The repository gets a new context rather than _contexto, so this query runs outside
            // the service's shared context.
            RepositoryBase<ValorEstoqueLocalDTO> repositoryValorEstoque = new RepositoryBase<ValorEstoqueLocalDTO>(new MelbeTroContext());
            List<object> parametros = new List<object>();

            // The order of the Add calls fixes the placeholders: {0} is the company and {1} the
            // location in the SQL below.
            parametros.Add(codigoEmpresa);
            parametros.Add(codigoLocal);

            // The quantity is entries (type 0) minus exits (type 1) dated on or after the latest
            // type 2 or 3 record for the product and location, plus that record's own quantity.
            // Invoices with status 2 or 3 are left out of both sums.
            string sql = " select Produto.pro_id, Produto.pro_descricao, Produto.pro_ean, " +

                            "(select((" +
                            "select coalesce(sum(totE.pre_qtde), 0) from produtoestoque as totE " +
                            "inner join NotaFiscalItem on (totE.pre_id = NotaFiscalItem.pre_id) " +
                            "inner join NotaFiscal on (NotaFiscal.ntf_id = NotaFiscalItem.ntf_id) " +
                            "where totE.loc_id = local.loc_id and totE.pro_id = Produto.pro_id " +
                            "and totE.pre_tiporegistro = 0 and NotaFiscal.ntf_status not in (2,3) and totE.pre_dataposicao >= " +
                            "case when(select pos.pre_dataposicao from ProdutoEstoque as pos where pos.pre_tiporegistro in (2, 3) " +
                            "and pos.loc_id = local.loc_id and pos.pro_id = Produto.pro_id order by pos.pre_dataposicao desc limit 1) is null then  '1900-01-01 00:00:00' else " +
                            "(select pos.pre_dataposicao from ProdutoEstoque as pos where pos.pre_tiporegistro in (2, 3) " +
                            "and pos.loc_id = local.loc_id and pos.pro_id = Produto.pro_id order by pos.pre_dataposicao desc limit 1) end)" +
                            "-" +
                            "(select coalesce(sum(totS.pre_qtde), 0) from produtoestoque as totS " +
                            "inner join NotaFiscalItem on (totS.pre_id = NotaFiscalItem.pre_id) " +
                            "inner join NotaFiscal on (NotaFiscal.ntf_id = NotaFiscalItem.ntf_id) " +
                            "where totS.loc_id = local.loc_id and totS.pro_id = Produto.pro_id and totS.pre_tiporegistro = 1 and NotaFiscal.ntf_status not in (2,3)" +
                            "and totS.pre_dataposicao >= " +
                            "case when(select pos.pre_dataposicao from ProdutoEstoque as pos where pos.pre_tiporegistro in (2, 3) " +
                            "and pos.loc_id = local.loc_id and pos.pro_id = Produto.pro_id order by pos.pre_dataposicao desc limit 1) is null then '1900-01-01 00:00:00' else " +
                            "(select pos.pre_dataposicao from ProdutoEstoque as pos where pos.pre_tiporegistro in (2,3) " +
                            "and pos.loc_id =local.loc_id and pos.pro_id = Produto.pro_id order by pos.pre_dataposicao desc limit 1) end))" +
                            "+(select coalesce((select coalesce(totI.pre_qtde, 0) from produtoestoque as totI " +
                            "where totI.loc_id = local.loc_id and totI.pro_id = Produto.pro_id and totI.pre_tiporegistro in (2, 3) " +
                            "order by totI.pre_dataposicao desc limit 1),0))" +
	                            ") as pre_qtde, " +

	                            "(select pos.pre_valorcustomedio from ProdutoEstoque as pos " +
	                            "where pos.pre_tiporegistro in (2,3) and pos.loc_id = local.loc_id and pos.pro_id = Produto.pro_id " +
	                            "order by pos.pre_dataposicao desc limit 1) as pre_valorcustomedio " +
	
                            "from Produto " +
                            "left join ProdutoEstoque on (produto.pro_id = produtoestoque.pro_id) " +
                            "inner join Empresa on (empresa.emp_id = Produto.emp_id) " +
                            "inner join local on (local.emp_id = empresa.emp_id and local.loc_id = {1}) " +
                            "where Produto.emp_id = {0} and ProdutoEstoque.loc_id = {1} " +
                            "group by local.loc_id, Local.loc_descricao, Produto.pro_id, Produto.pro_descricao, Produto.pro_ean";
            // Only stock records joined to an invoice item count as entries or exits. With no type
            // 2 or 3 record, the date floor falls back to 1900-01-01, so every such movement
            // counts. The where on ProdutoEstoque.loc_id turns the left join into a filter, and
            // the group by folds the one-row-per-record join back to one row per product. For
            // example, a type 2 record of 20 followed by entries of 5 and exits of 8 gives 17.
            return repositoryValorEstoque.ComandoSql(sql, parametros);

        }

        /// <summary>
        /// Returns one row per product group with the total stock value and quantity at
        /// codigoLocal, built on the same per-product quantity and cost as ValorEstoqueLocal.
        /// </summary>
        public IEnumerable<ValorEstoqueGrupoDTO> ValorEstoqueGrupo(int codigoEmpresa, long codigoLocal)
        {
            // As in ValorEstoqueLocal, the repository runs on a new context, and {0} and {1} stand
            // for the company and the location.
            RepositoryBase<ValorEstoqueGrupoDTO> repositoryGrupoEstoque = new RepositoryBase<ValorEstoqueGrupoDTO>(new MelbeTroContext());
            List<object> parametros = new List<object>();

            parametros.Add(codigoEmpresa);
            parametros.Add(codigoLocal);

            // The outer query sums quantity times average cost for each group, ordering groups by
            // that value, largest first, then by name. A product with no cost record contributes
            // null, so coalesce turns an all-null group into 0.
            string sql = "select x.gru_id,x.gru_nome,  coalesce(sum(pre_qtde * pre_valorcustomedio),0) as valorEstoque," +
                                "coalesce(sum(pre_qtde),0) as qtdTotalEstoque from (" +
                                "select Produto.gru_id,Grupo.gru_nome, Produto.pro_descricao, Produto.pro_ean," +
	                                "(select(" +
		                                "(select coalesce(sum(totE.pre_qtde), 0) from produtoestoque as totE " +
		                                "inner join NotaFiscalItem on (totE.pre_id = NotaFiscalItem.pre_id) " +
		                                "inner join NotaFiscal on (NotaFiscal.ntf_id = NotaFiscalItem.ntf_id)" +
		                                "where totE.loc_id = local.loc_id and totE.pro_id = Produto.pro_id " +
			                                "and totE.pre_tiporegistro = 0 and NotaFiscal.ntf_status not in (2,3) and totE.pre_dataposicao >=" +
			                                "case when(select pos.pre_dataposicao from ProdutoEstoque as pos " +
			                                "where pos.pre_tiporegistro in (2, 3)and pos.loc_id = local.loc_id and pos.pro_id = Produto.pro_id " +
			                                "order by pos.pre_dataposicao desc limit 1) is null then '1900-01-01 00:00:00'" +
		                                "else " +
			                                "(select pos.pre_dataposicao from ProdutoEstoque as pos where pos.pre_tiporegistro in (2, 3) and pos.loc_id = local.loc_id and pos.pro_id = Produto.pro_id " +
			                                "order by pos.pre_dataposicao desc limit 1) " +
		                                "end)" +
		                                "-" +
		                                "(select coalesce(sum(totS.pre_qtde), 0) from produtoestoque as totS " +
		                                "inner join NotaFiscalItem on (totS.pre_id = NotaFiscalItem.pre_id) " +
		                                "inner join NotaFiscal on (NotaFiscal.ntf_id = NotaFiscalItem.ntf_id) " +
		                                "where totS.loc_id = local.loc_id and totS.pro_id = Produto.pro_id and totS.pre_tiporegistro = 1 and NotaFiscal.ntf_status not in (2,3) and totS.pre_dataposicao >= " +
		                                "case when(select pos.pre_dataposicao from ProdutoEstoque as pos " +
			                                "where pos.pre_tiporegistro in (2, 3) and pos.loc_id = local.loc_id and pos.pro_id = Produto.pro_id " +
			                                "order by pos.pre_dataposicao desc limit 1) is null then '1900-01-01 00:00:00' " +
		                                "else " +
			                                "(select pos.pre_dataposicao from ProdutoEstoque as pos " +
			                                "where pos.pre_tiporegistro in (2,3) and pos.loc_id =local.loc_id and pos.pro_id = Produto.pro_id " +
			                                "order by pos.pre_dataposicao desc limit 1) " +
		                                "end)" +
		                                ")+(select coalesce((select coalesce(totI.pre_qtde, 0) from produtoestoque as totI " +
			                                "where totI.loc_id = local.loc_id and totI.pro_id = Produto.pro_id and totI.pre_tiporegistro in (2, 3)" +
			                                "order by totI.pre_dataposicao desc limit 1),0))" +
	                                ") as pre_qtde, " +

	                                "(select pos.pre_valorcustomedio from ProdutoEstoque as pos " +
	                                "where pos.pre_tiporegistro in (2,3) and pos.loc_id = local.loc_id and pos.pro_id = Produto.pro_id " +
	                                "order by pos.pre_dataposicao desc limit 1) as pre_valorcustomedio " +
	
                                "from Produto " +
                                "left join ProdutoEstoque on (produto.pro_id = produtoestoque.pro_id) " +
                                "inner join Empresa on (empresa.emp_id = Produto.emp_id) " +
                                "inner join local on (local.emp_id = empresa.emp_id and local.loc_id = {1}) " +
                                "left join Grupo on(produto.gru_id = grupo.gru_id)" +

                                "where Produto.emp_id = {0} and ProdutoEstoque.loc_id = {1} " +
                                "group by local.loc_id, Local.loc_descricao, Produto.gru_id,Grupo.gru_nome, Produto.pro_id,Produto.pro_descricao, Produto.pro_ean" +
                                ") as x group by x.gru_id, x.gru_nome " +
                                "order by coalesce(sum(pre_qtde * pre_valorcustomedio),0) desc, x.gru_nome asc ";

            // Grupo is left-joined, so products without a group fall into one row with a null
            // gru_id and gru_nome. For example, 10 units at 5.00 and 4 units at 2.50 in one group
            // give valorEstoque 60.00 and qtdTotalEstoque 14. A product with no cost still adds
            // its quantity to qtdTotalEstoque, since only its product term is null.
            return repositoryGrupoEstoque.ComandoSql(sql, parametros);

        }

        /// <summary>
        /// Date, justification and quantity are always overwritten. Each cost field is written only
        /// when a value is passed, so null keeps what is stored. An unknown id changes nothing and
        /// raises no error.
        /// </summary>
        private void AlterarInventario(long codigoInventario, DateTime dataPosicao, string justificativa, decimal quantidade, decimal? valorCustoMedio, decimal? custoUltimaCompra, decimal? custoComIcms, decimal? custoSemIcms)
        {
            ProdutoEstoqueRepository _repProdutoEstoque = new ProdutoEstoqueRepository(new MelbeTroContext());

            // BuscarPorId loads the record by its pre_id, and nothing here checks the record type,
            // so any stock record can be edited this way.
            ProdutoEstoque produtoEstoque = _repProdutoEstoque.BuscarPorId(codigoInventario);

            if (produtoEstoque != null)
            {
                // Date and justification are replaced as given, so a caller that wants to keep
                // them must pass the stored values back.
                produtoEstoque.SetPre_DataPosicao(dataPosicao);
                produtoEstoque.SetPre_Justificativa(justificativa);
                // Quantity is set with no range check, so zero or negative values are stored as
                // given.
                produtoEstoque.SetPre_Qtde(quantidade);
                // Each cost is compared with null, not with zero, so passing 0 does overwrite a
                // stored cost with zero.
                if (valorCustoMedio != null)
                    produtoEstoque.SetPre_ValorCustoMedio(valorCustoMedio);
                if (custoUltimaCompra != null)
                    produtoEstoque.SetPre_CustoUltimaCompra(custoUltimaCompra);
                if (custoComIcms != null)
                    produtoEstoque.SetPre_CustoComIcms(custoComIcms);
                if (custoSemIcms != null)
                    produtoEstoque.SetPre_CustoSemIcms(custoSemIcms);

                // Editar and Commit run on a context created here, so the update is saved on its
                // own and is not part of any caller's unit of work.
                _repProdutoEstoque.Editar(produtoEstoque);
                _repProdutoEstoque.Commit();
            }
        }

        /// <summary>
        /// Returns the variants of the company's products at localId with stock, open-order and
        /// consignment quantities, forecast, sale price and grid attributes, narrowed by whichever
        /// of produtoId, produtoGradeId and produtoCodigoEan are given.
        /// </summary>
        public List<GradeProdutoEstoqueDTO> ListarEstoqueGradesProdutos(int empresaId, long localId, long? produtoId, long? produtoGradeId, string produtoCodigoEan)
        {
            // All five values are always added so that {0} to {4} keep fixed positions, even when
            // a filter below is not appended and its value goes unused.
            List<object> parametros = new List<object>();
            parametros.Add(empresaId);
            parametros.Add(localId);
            parametros.Add(produtoId);
            parametros.Add(produtoGradeId);
            parametros.Add(produtoCodigoEan);

            // Attribute queries run on their own context, separate from the one that runs the main
            // listing.
            RepositoryBase<AtributosGradeProdutoDTO> repAtributoGrade = new RepositoryBase<AtributosGradeProdutoDTO>(new MelbeTroContext());

            // In the query, qtdEstoque comes from the database function F_QtdeEstoque for product,
            // location and variant. qtdPedido sums items of active orders at the location whose
            // status is active, not concluded and not cancelled. qtdCondicional sums unreturned
            // items of consignments in situation 0 or 1. PrecoVenda comes from the principal,
            // active price list for that variant.
            RepositoryBase<GradeProdutoEstoqueDTO> repProdutoEstoque = new RepositoryBase<GradeProdutoEstoqueDTO>(new MelbeTroContext());

            string sql = @"select local.loc_id, local.loc_descricao, Produto.pro_id,Produto.pro_codigo, ProdutoGrade.prg_ean as ean, ProdutoGrade.prg_id,
                         F_QtdeEstoque(Produto.pro_id, local.loc_id, ProdutoGrade.prg_id) as qtdEstoque,

                        (select coalesce(sum(pedidoitem.pdi_quantidade), 0) from Pedido
                        inner join PedidoItem on (Pedido.loc_id = local.loc_id and Pedido.ped_id = pedidoItem.ped_id and pedidoitem.pro_id = Produto.pro_id and PedidoItem.prg_id = ProdutoGrade.prg_id)
                        inner join statusPedido on(statuspedido.emp_id = empresa.emp_id and Pedido.stp_id = statusPedido.stp_id and statusPedido.stp_ativo = true and statusPedido.stp_pedidoconcluido = false and statusPedido.stp_pedidocancelado = false)
                        where pedido.ped_ativo = true and Pedido.loc_id = local.loc_id) as qtdPedido,

                         (select coalesce(sum(vendacondicionalitem.vci_quantidade), 0) from vendacondicional
                        inner join vendacondicionalitem on (vendacondicional.vnc_id = vendacondicionalitem.vnc_id and vendacondicionalitem.pro_id = Produto.pro_id and vendacondicionalitem.prg_id = ProdutoGrade.prg_id and vendacondicionalitem.vci_devolvido = 0)
                        where vendacondicional.loc_id = local.loc_id and vendacondicional.vnc_situacao in(0,1)) as qtdCondicional,
                                                 
                       (select lpi_valorvenda from ListaPrecoItem inner join Produto as proMin on (ListaPrecoItem.pro_id = proMin.pro_id)
                       inner join ListaPreco ON(ListaPreco.emp_id = proMin.emp_id and ListaPreco.ltp_id = ListaPrecoItem.ltp_id AND ListaPreco.ltp_principal = true and ListaPreco.ltp_ativa = true)
                       WHERE proMin.pro_id = Produto.pro_id and ListaPrecoItem.prg_id = ProdutoGrade.prg_id) as PrecoVenda
                                                
                        from Produto
                        left join ProdutoGrade on (Produto.pro_id = ProdutoGrade.pro_id)
                        left join ProdutoEstoque on (ProdutoGrade.prg_id = produtoestoque.prg_id)
                        inner join Empresa on (empresa.emp_id = Produto.emp_id)
                        inner join local on (local.emp_id = empresa.emp_id)
                                where Produto.emp_id = {0}
                                and local.loc_id = {1}";

            // A product id of 0 is treated the same as null, meaning no product filter.
            if (produtoId != null && produtoId != 0)
            {
                // Filtering on ProdutoGrade.pro_id rather than Produto.pro_id also drops products
                // that have no variant row from the left join.
                sql += " and ProdutoGrade.pro_id = {2}";
            }
            // Unlike produtoId, a variant id of 0 is not treated as no filter and adds {3} like
            // any other value.
            if (produtoGradeId != null)
            {
                sql += " and ProdutoGrade.prg_id = {3}";
            }
            // An empty EAN string is not null, so it still adds the EAN filter.
            if (produtoCodigoEan != null)
            {
                // The EAN filter compares only the variant's prg_ean, not the product's own EAN.
                sql += " and ProdutoGrade.prg_ean = {4}";
            }

            // The group by collapses the extra rows that the ProdutoEstoque join produces, one per
            // stock record, back to one row per location, product and variant.
            sql += " group by empresa.emp_id,local.loc_id, Local.loc_descricao, Produto.pro_id, Produto.pro_codigo, Produto.pro_descricao,ProdutoGrade.prg_ean, ProdutoGrade.prg_id order by Local.loc_id asc";

            List<MelbeTro.Domain.DTO.GradeProdutoEstoqueDTO> listaGrade = new List<GradeProdutoEstoqueDTO>();

            // ToList reads the whole listing before the loop starts, so each attribute query runs
            // after the main query has finished.
            foreach (var item in repProdutoEstoque.ComandoSql(sql, parametros).ToList())
            {
                // Only the variant id, EAN, quantities and price are carried into the result, and
                // the location and product columns read by the query are dropped.
                GradeProdutoEstoqueDTO grade = new GradeProdutoEstoqueDTO()
                {
                    prg_id = item.prg_id,
                    ean = item.ean,
                    qtdEstoque = item.qtdEstoque,
                    qtdPedido = item.qtdPedido,
                    qtdCondicional = item.qtdCondicional
                };

                // Forecast is stock minus open orders minus consignment. For example, 10 in stock,
                // 3 on order and 2 out on consignment give 5. The result can go negative.
                grade.qtdPrevisao = (item.qtdEstoque - item.qtdPedido) - item.qtdCondicional;
                // precoVenda holds whatever the PrecoVenda subquery returned, which is null when
                // the variant has no item in the principal active list.
                grade.precoVenda = item.precoVenda;

                grade.atributos = new List<AtributosGradeProdutoDTO>();
                // One extra query runs per variant row to load its grid attributes. A variant with
                // none gets an empty list, never null.
                string sqlAtributo = @"select ModalidadeGrade.mgp_id,ModalidadeGrade.mgp_descricao from ModalidadeGrade
                                            inner join produto_modalidadegrade on(ModalidadeGrade.mgp_id = produto_modalidadegrade.mgp_id)
                                            where produto_modalidadegrade.prg_id =" + item.prg_id;
                // Attribute rows are copied one by one into new DTOs rather than added as they
                // were read.
                foreach (var itemAtributo in repAtributoGrade.ComandoSql(sqlAtributo).ToList())
                {
                    AtributosGradeProdutoDTO atributos = new AtributosGradeProdutoDTO()
                    {
                        mgp_id = itemAtributo.mgp_id,
                        mgp_descricao = itemAtributo.mgp_descricao
                    };
                    grade.atributos.Add(atributos);
                }
                listaGrade.Add(grade);
            }

            return listaGrade;
        }

        /// <summary>
        /// Returns the new weighted average unit cost after an invoice entry of quantidadeNf units.
        /// Passing regimeTributarioEmpresa saves a lookup of the company's tax regime.
        /// </summary>
        public decimal CalcularCustoMedio(int codigoEmpresa, decimal quantidadeNf, decimal valorUnitario, long codigoProduto, decimal? pis, decimal? cofins,
                                                decimal? icm, decimal? ipi, long codigoLocal, long? produtoGradeId, decimal? valorDesconto, decimal? valorOutros,
                                                decimal? valorFrete, decimal? valorSeguro, decimal? valorST, decimal? freteForaNota, decimal? icmsSTForaNota, decimal? outrasDespesasForaNota, decimal? valorFcpST, int? regimeTributarioEmpresa = null)
        {
            // This repository uses the service's shared _contexto, unlike the report methods
            // above.
            RepositoryBase<ProdutoEstoque> _repProdutoEstoque = new RepositoryBase<ProdutoEstoque>(_contexto);

            // The baseline is the latest type 2 record for this product, location and variant. If
            // there is none, the latest type 3 record is used, and if that is also missing, the
            // latest type 0 record. With no record at all, stock and cost start at 0.
            ProdutoEstoque inventario = _repProdutoEstoque.Consultar(pe => pe.loc_id == codigoLocal && pe.pro_id == codigoProduto
                             && pe.pre_tiporegistro == 2 && pe.prg_id == produtoGradeId).OrderByDescending(or => or.pre_dataposicao).DefaultIfEmpty(null).FirstOrDefault();
            ProdutoEstoque movimentoEstoque = null;

            decimal quantidadeTotalEstoque = 0;

            // valorCustoMedio stays nullable, but every branch below assigns it with ?? 0, so a
            // stored null cost is read as zero.
            decimal? valorCustoMedio = 0;
            if (inventario == null)
            {
                movimentoEstoque = _repProdutoEstoque.Consultar(pe => pe.loc_id == codigoLocal && pe.pro_id == codigoProduto
                              && pe.pre_tiporegistro == 3 && pe.prg_id == produtoGradeId).OrderByDescending(or => or.pre_dataposicao).DefaultIfEmpty(null).FirstOrDefault();

                if (movimentoEstoque != null)
                {
                    quantidadeTotalEstoque = movimentoEstoque.pre_qtde;
                    // A type 3 record supplies its own quantity and cost as stored, whatever its
                    // date.
                    valorCustoMedio = movimentoEstoque.pre_valorcustomedio ?? 0;
                }
                else
                {
                    movimentoEstoque = _repProdutoEstoque.Consultar(pe => pe.loc_id == codigoLocal && pe.pro_id == codigoProduto
                        && pe.pre_tiporegistro == 0 && pe.prg_id == produtoGradeId).OrderByDescending(or => or.pre_dataposicao).DefaultIfEmpty(null).FirstOrDefault();
                    if (movimentoEstoque != null)
                    {
                        // A type 0 record is the last fallback, and its own quantity becomes the
                        // stock baseline.
                        quantidadeTotalEstoque = movimentoEstoque.pre_qtde;
                        valorCustoMedio = movimentoEstoque.pre_valorcustomedio ?? 0;
                    }

                }
            }
            else if (inventario.pre_dataposicao > DateTime.Now)
            {
                // A type 2 record dated after the current time does not supply its own quantity.
                // The baseline is the sum of type 0 records on or after its date, priced at its
                // cost.
                quantidadeTotalEstoque = _repProdutoEstoque.Consultar(ep => ep.pro_id == codigoProduto && ep.loc_id == codigoLocal
                         && ep.pre_tiporegistro == 0 && ep.prg_id == produtoGradeId && ep.pre_dataposicao >= inventario.pre_dataposicao).Sum(so => so.pre_qtde);
                valorCustoMedio = inventario.pre_valorcustomedio ?? 0;
            }
            else
            {
                // A type 2 record dated up to now gives the baseline quantity and cost directly.
                quantidadeTotalEstoque = inventario.pre_qtde;
                valorCustoMedio = inventario.pre_valorcustomedio ?? 0;
            }

            // This is the value of the current stock. For example, 10 units at 5.00 give 50.00.
            decimal custoMedioAnterior = (valorCustoMedio != null ? valorCustoMedio.Value * quantidadeTotalEstoque : decimal.Zero);

            // Each optional amount becomes zero when null, so a caller may pass null for any
            // charge it does not have.
            var valorPis = pis != null ? pis.Value : decimal.Zero;
            var valorCofins = cofins != null ? cofins.Value : decimal.Zero;
            var valorIcm = icm != null ? icm.Value : decimal.Zero;
            var valorIpi = ipi != null ? ipi.Value : decimal.Zero;
            var valorDesc = valorDesconto != null ? valorDesconto.Value : decimal.Zero;
            var valOutros = valorOutros != null ? valorOutros.Value : decimal.Zero;
            var valFrete = valorFrete != null ? valorFrete.Value : decimal.Zero;
            var valSeguro = valorSeguro != null ? valorSeguro.Value : decimal.Zero;
            var valTotalItem = decimal.Zero;
            var valSubstituicao = valorST != null ? valorST.Value : decimal.Zero;
            var valFrForaNota = freteForaNota != null ? freteForaNota.Value : decimal.Zero;
            var valIcmsStForaNota = icmsSTForaNota != null ? icmsSTForaNota.Value : decimal.Zero;
            var valOutrasDespesasForaNota = outrasDespesasForaNota != null ? outrasDespesasForaNota.Value : decimal.Zero;
            var valFcpst = valorFcpST != null ? valorFcpST.Value : decimal.Zero;

            // The regime is looked up only when the caller did not supply one.
            if (regimeTributarioEmpresa == null)
            {
                EmpresaAppService _appEmpresa = new EmpresaAppService(_contexto);
                regimeTributarioEmpresa = _appEmpresa.RetornaRegimeTributarioEmpresa(codigoEmpresa);
            }

            // Under regime 1, PIS, COFINS and ICMS are not added to the item cost. Every other
            // regime adds them.
            if (regimeTributarioEmpresa == 1) //simples nacional
            {
                // The item total is the invoice line plus charges and taxes inside and outside the
                // invoice, minus the discount. For example, 5 units at 6.00 plus 5.00 freight give
                // 35.00.
                valTotalItem = (quantidadeNf * valorUnitario) + valorIpi + valOutros + valFrete + valSeguro + valFrForaNota + valIcmsStForaNota +
                    valOutrasDespesasForaNota + valFcpst + valSubstituicao - valorDesc;
            }
            else
            {
                // Outside regime 1, the same sum also adds PIS, COFINS and ICMS. Adding PIS 1.00,
                // COFINS 2.00 and ICMS 3.00 to the example makes the item total 41.00.
                valTotalItem = (quantidadeNf * valorUnitario) + valorPis + valorCofins + valorIcm + valorIpi + valOutros + valFrete + valSeguro - valorDesc +
                    valSubstituicao + valFrForaNota + valIcmsStForaNota + valOutrasDespesasForaNota + valFcpst;
            }

            // novaQuantidade is the divisor only when stock before the entry is positive.
            var novaQuantidade = quantidadeTotalEstoque + quantidadeNf;
            decimal valorCustoMedioAtulaizado = 0;
            // When both the stock value and the item total are zero, the result stays 0 and no
            // division happens.
            if (custoMedioAnterior != 0 || valTotalItem != 0)
            {
                // With positive stock, the example gives (50 + 35) / 15 = 5.6667. With zero or
                // negative stock, the previous value is still added, but only the invoice quantity
                // is the divisor.
                if (quantidadeTotalEstoque > 0)
                    valorCustoMedioAtulaizado = (custoMedioAnterior + valTotalItem) / novaQuantidade;
                else
                    valorCustoMedioAtulaizado = (custoMedioAnterior + valTotalItem) / quantidadeNf;
            }

            // The result is returned without rounding and is not saved by this method.
            return valorCustoMedioAtulaizado;
        }

        /// <summary>
        /// Returns the unit cost of this purchase alone: the unit price plus all charges spread per
        /// unit, minus the discount per unit. Stock on hand does not affect it.
        /// </summary>
        public decimal calcularCustoUltimaCompra(int codigoEmpresa, decimal quantidadeNf, decimal valorUnitario, decimal? pis, decimal? cofins,
                                                decimal? icm, decimal? ipi, decimal? desconto, decimal? valorOutros,
                                                decimal? frete, decimal? seguro, decimal? valorST, decimal? freteForaNota,
                                                decimal? icmsSTForaNota, decimal? outrasDespesasForaNota, decimal? valorFcpST, int? regimeTributarioEmpresa = null)
        {
            // As in CalcularCustoMedio, the company is queried for its regime only when none is
            // passed.
            if (regimeTributarioEmpresa == null)
            {
                EmpresaAppService _appEmpresa = new EmpresaAppService(_contexto);
                regimeTributarioEmpresa = _appEmpresa.RetornaRegimeTributarioEmpresa(codigoEmpresa);
            }

            // Every amount starts at zero, so under regime 1 PIS and COFINS keep that zero.
            decimal vlrPis = 0;
            decimal vlrCofins = 0;
            decimal vlrIpi = 0;
            decimal vlrDesconto = 0;
            decimal vlrOutros = 0;
            decimal vlrFrete = 0;
            decimal vlrSeguro = 0;
            decimal vlrSt = 0;
            decimal vlrFrForaNota = 0;
            decimal ValIcmsStForaNota = 0;
            decimal vlrOutrasDespForaNota = 0;
            decimal vlrRateio = 0;
            decimal vlrTotal = 0;
            decimal vlrRateioUnitario = 0;
            // FCP ST is loaded outside the regime branches, so it is added under every regime.
            decimal vlrFcpSt = valorFcpST != null ? valorFcpST.Value : decimal.Zero;

            // Under regime 1, PIS and COFINS stay 0. Both branches load every other charge the
            // same way.
            if (regimeTributarioEmpresa == 1) //simples nacional
            {
                // These assignments repeat the zero initial values, so regime 1 disregards
                // whatever pis and cofins hold.
                vlrPis = 0;
                vlrCofins = 0;

                vlrIpi = ipi != null ? ipi.Value : decimal.Zero;
                vlrDesconto = desconto != null ? desconto.Value : decimal.Zero;
                vlrOutros = valorOutros != null ? valorOutros.Value : decimal.Zero;
                vlrFrete = frete != null ? frete.Value : decimal.Zero;
                vlrSeguro = seguro != null ? seguro.Value : decimal.Zero;
                vlrSt = valorST != null ? valorST.Value : decimal.Zero;
                vlrFrForaNota = freteForaNota != null ? freteForaNota.Value : decimal.Zero;
                ValIcmsStForaNota = icmsSTForaNota != null ? icmsSTForaNota.Value : decimal.Zero;
                vlrOutrasDespForaNota = outrasDespesasForaNota != null ? outrasDespesasForaNota.Value : decimal.Zero;
            }
            else
            {
                // Only in this branch do the pis and cofins arguments enter the calculation.
                vlrPis = pis != null ? pis.Value : decimal.Zero;
                vlrCofins = cofins != null ? cofins.Value : decimal.Zero;

                vlrIpi = ipi != null ? ipi.Value : decimal.Zero;
                vlrDesconto = desconto != null ? desconto.Value : decimal.Zero;
                vlrOutros = valorOutros != null ? valorOutros.Value : decimal.Zero;
                vlrFrete = frete != null ? frete.Value : decimal.Zero;
                vlrSeguro = seguro != null ? seguro.Value : decimal.Zero;
                vlrSt = valorST != null ? valorST.Value : decimal.Zero;
                vlrFrForaNota = freteForaNota != null ? freteForaNota.Value : decimal.Zero;
                ValIcmsStForaNota = icmsSTForaNota != null ? icmsSTForaNota.Value : decimal.Zero;
                vlrOutrasDespForaNota = outrasDespesasForaNota != null ? outrasDespesasForaNota.Value : decimal.Zero;
            }


            // vlrRateio gathers everything spread per unit: PIS and COFINS (zero in regime 1),
            // IPI, other charges, freight, insurance, ST, FCP ST, and the out-of-invoice freight,
            // ICMS ST and other expenses. The discount is kept apart so it can be subtracted per
            // unit.
            vlrRateio = vlrPis + vlrCofins + vlrIpi + vlrOutros + vlrFrete + vlrSeguro + vlrSt + vlrFrForaNota + ValIcmsStForaNota + vlrOutrasDespForaNota + vlrFcpSt;

            // Charges and the discount are spread evenly over the invoice quantity. For example,
            // unit price 10.00, quantity 4, freight 8.00 and discount 4.00 give 10 + 2 - 1 =
            // 11.00.
            vlrRateioUnitario = vlrRateio != 0 ? (vlrRateio / quantidadeNf) : decimal.Zero;

            // The zero checks only skip the division when there is nothing to spread. The quantity
            // itself is not checked.
            decimal vlrDescUnitario = vlrDesconto != 0 ? (vlrDesconto / quantidadeNf) : decimal.Zero;

            // The result is a per-unit price, not a line total. For example, quantity 4 at 10.00
            // with PIS 0.40 and COFINS 1.60 outside regime 1 gives 10 + 0.50 = 10.50.
            vlrTotal = valorUnitario + vlrRateioUnitario - vlrDescUnitario;

            return vlrTotal;
        }


    }
}
