/*
 * Serves purchase-order items in two shapes: a detailed list for one order, and paged sync data
 * for one location. Both methods build raw SQL and run it through a
 * RepositoryBase<OrdemCompraItemDTO> on a new MelbeTroContext, so the selected column names must
 * match the DTO's members. The list adds derived columns (quantity received so far and the sale
 * price from the company's main price list). The download adds only product description and grade
 * labels, and can be narrowed to rows changed after a sync date.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application
{
    public class OrdemCompraItemAppService : EntidadeDownloadAppService, IOrdemCompraItemAppService
    {
        /// <summary>
        /// Returns the items of order codigoOrdemCompra; codigoEmpresa only picks the price list
        /// behind lpi_valorvenda. Both numbers are formatted straight into the SQL text.
        /// </summary>
        public IQueryable<OrdemCompraItemDTO> ListarItensOrdemCompra(int codigoEmpresa, long codigoOrdemCompra)
        {
            // mgp_descricao joins every grade modality label with " / ", or is empty when there
            // are none. ocp_quantidaderecebida sums pre_qtde over the linked stock entries, so
            // links of 5 and 3 give 8, and no links give 0. lpi_valorvenda compares grades with
            // null read as 0, so an item without grade matches only a price row without grade;
            // when no price row matches, the column is null. ProdutoGrade is left-joined so
            // gradeless items still appear.
            var query = string.Format(@"SELECT DISTINCT OrdemCompraItem.ocp_id,
                                OrdemCompraItem.orc_id,
                                OrdemCompraItem.ocp_quantidade,
                                OrdemCompraItem.prg_id,
                                OrdemCompraItem.ocp_valorun,
                                OrdemCompraItem.ocp_desconto,
                                OrdemCompraItem.ocp_frete,
                                OrdemCompraItem.ocp_valortotal,
                                OrdemCompraItem.pro_id,
                                Produto.pro_codigo,
                                Produto.pro_codigoetiqueta,
                                Produto.pro_referencia,
                                Produto.pro_ean,
                                Produto.pro_descricao,
                                ProdutoGrade.prg_ean,
                                ProdutoGrade.prg_codigoetiqueta,
                                coalesce((select STRING_AGG(ModalidadeGrade.mgp_descricao, ' / ') from produto_modalidadegrade
                                inner join ModalidadeGrade on (ModalidadeGrade.mgp_id = produto_modalidadegrade.mgp_id)    
                                where (produto_modalidadegrade.prg_id = Produtograde.prg_id)), '') as mgp_descricao,
                                UnidadeMedida.ump_casasdecimais,
	                            (SELECT COALESCE(SUM(produtoestoque.pre_qtde),0) FROM OrdemCompraItemProdutoEstoque 
	                            LEFT JOIN produtoestoque ON (OrdemCompraItemProdutoEstoque.pre_id = produtoestoque.pre_id) 
                                WHERE OrdemCompraItemProdutoEstoque.ocp_id = OrdemCompraItem.ocp_id) AS ocp_quantidaderecebida,
                            (SELECT COALESCE(lpi_valorvenda, 0) FROM ListaPrecoItem WHERE ListaPrecoItem.pro_id = OrdemCompraItem.pro_id AND COALESCE(ListaPrecoItem.prg_id, 0) = COALESCE(OrdemCompraItem.prg_id,0) AND ListaPrecoItem.ltp_id = (SELECT ltp_id from ListaPreco WHERE ListaPreco.emp_id = {0} AND ListaPreco.ltp_principal = true order by ListaPrecoItem.pro_id desc limit 1)) as lpi_valorvenda
                           FROM OrdemCompraItem
                           JOIN Produto ON (OrdemCompraItem.pro_id = Produto.pro_id)
                            LEFT JOIN ProdutoGrade ON (ProdutoGrade.pro_id = OrdemCompraItem.pro_id AND ProdutoGrade.prg_id = OrdemCompraItem.prg_id)
                           JOIN UnidadeMedida ON(UnidadeMedida.ump_id = Produto.ump_id)
                           WHERE orc_id = {1}", codigoEmpresa, codigoOrdemCompra);

            RepositoryBase<OrdemCompraItemDTO> repositorio = new RepositoryBase<OrdemCompraItemDTO>(new MelbeTroContext());

            return repositorio.ComandoSql(query);
        }

        /// <summary>
        /// Returns one page of the items of purchase orders whose loc_id is codigoLocal, for sync.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            RepositoryBase<OrdemCompraItemDTO> repositorio = new RepositoryBase<OrdemCompraItemDTO>(new MelbeTroContext());

            var parametros = new List<object>();

            // codigoLocal goes first in parametros because the SQL refers to it as {0}.
            parametros.Add(codigoLocal);

            string comandoSql = @"select OrdemCompraItem.ocp_id, OrdemCompraItem.orc_id, OrdemCompraItem.pro_id,Produto.pro_descricao, OrdemCompraItem.prg_id, OrdemCompraItem.ocp_quantidade,
									OrdemCompraItem.ocp_valorun,  OrdemCompraItem.ocp_desconto,  OrdemCompraItem.ocp_frete,
                                    coalesce((select STRING_AGG(ModalidadeGrade.mgp_descricao, ', ' order by ModalidadeGrade.mgp_descricao asc) 
                                    FROM ModalidadeGrade 
                                    WHERE EXISTS (SELECT * FROM produto_modalidadegrade 
                                    where produto_modalidadegrade.prg_id = OrdemCompraItem.prg_id 
                                    and produto_modalidadegrade.mgp_id = ModalidadeGrade.mgp_id)), '') AS mgp_descricao
                                        from OrdemCompraItem
                                        inner join Produto on(OrdemCompraItem.pro_id = Produto.pro_id)
                                        inner join OrdemCompra on(OrdemCompra.orc_id = OrdemCompraItem.orc_id)
                                        where OrdemCompra.loc_id ={0}";
            // The date condition is appended only when a date is given, and the date is added
            // second so its {1} placeholder lines up with its position.
            if (dataSincro != null)
            {
                parametros.Add(dataSincro);
                comandoSql = comandoSql + " and OrdemCompraItem.data_sincro > {1}";
            }

            // Page, page size and "+ocp_id" go to ComandoSqlPaginacao; its rows and total are
            // copied into the sync result.
            RetornoHttp<OrdemCompraItemDTO> retorno = repositorio.ComandoSqlPaginacao(comandoSql, parametros, pagina, nroRegistros, "+ocp_id");
            return new RetornoSincroDTO()
            {
                dados = retorno.dados,
                total = retorno.total,
            };
        }
    }
}
