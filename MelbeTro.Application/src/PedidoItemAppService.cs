/*
 * Reads order items for display, for duplicating an order, and for paged download to a point of
 * sale, each through raw SQL run by a repository over a new MelbeTroContext. For items that have a
 * grade, the duplication list runs a second query per item to fetch that grade's attributes, while
 * the display list gathers those descriptions into one column inside the SQL. The download method
 * inherits from EntidadeDownloadAppService and returns one page of rows along with a total count.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Repositories;
using MelbeTro.Domain.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application
{
	public class PedidoItemAppService : EntidadeDownloadAppService, IPedidoItemAppService
	{
		/// <summary>
		/// Returns the items of one order with product, unit and tax values, attaching grade
		/// attributes to items that reference a grade; the rows are fully loaded in memory before
		/// being wrapped as a query.
		/// </summary>
		public IQueryable<PedidoItemDTO> ListarItensPedidoADuplicar(int codigoEmpresa, long codigoLocal, long codigoPedido)
		{
			IRepositoryBase<PedidoItemDTO> pedidoItemDTO = new RepositoryBase<PedidoItemDTO>(
				new MelbeTroContext());
			List<dynamic> parametros = new List<dynamic>
			{
				codigoEmpresa,
				codigoLocal,
				codigoPedido
			};

			// Placeholders index parametros by position, so {2} takes codigoPedido.
			string sqlExecute = @" select PedidoItem.pdi_id, PedidoItem.ped_id, Produto.pro_descricao, Produto.pro_codigo,Produto.pro_ean,ProdutoGrade.prg_ean, Produto.ump_id, PedidoItem.pro_id, PedidoItem.prg_id,
                             PedidoItem.pdi_basecalculoipi, PedidoItem.pdi_valoripi, PedidoItem.pdi_percentualipi, PedidoItem.pdi_basecalculoicms, PedidoItem.pdi_valoricms, PedidoItem.pdi_percentualicms, PedidoItem.pdi_basecalculoicmsst, PedidoItem.pdi_valoricmsst, PedidoItem.pdi_percentualicmsst, 
                             PedidoItem.pdi_quantidade, UnidadeMedida.ump_casasdecimais, PedidoItem.pdi_valorunitario, PedidoItem.pdi_valortotal, PedidoItem.pdi_valoracrescimo, PedidoItem.pdi_valordesconto, PedidoItem.pdi_valorfrete, PedidoItem.pdi_valoroutrasdespesas
                             from PedidoItem 
                             inner join Produto on (Produto.pro_id = PedidoItem.pro_id)
                             inner join UnidadeMedida on (Produto.ump_id = UnidadeMedida.ump_id) 
                             left join ProdutoGrade on (PedidoItem.prg_id = ProdutoGrade.prg_id)
                             where PedidoItem.ped_id = {2}";
			List<PedidoItemDTO> lista = new List<PedidoItemDTO>();
			// ToList materializes the rows first, so each item can be changed and a further query
			// run inside the loop.
			foreach (var itemPedido in pedidoItemDTO.ComandoSql(sqlExecute, parametros).ToList())
			{
				// Only items with a grade get an atributos list; items without one are added as
				// read, with atributos left as the DTO leaves it.
				if (itemPedido.prg_id != null)
				{
					itemPedido.atributos = new List<AtributosGradeProdutoDTO>();
					// Each grade item opens its own context and runs its own query, so an order
					// with five grade items runs six queries in all.
					IRepositoryBase<AtributosGradeProdutoDTO> atributoGrade = new RepositoryBase<AtributosGradeProdutoDTO>(
					new MelbeTroContext());
					List<dynamic> parametrosGrade = new List<dynamic> { itemPedido.prg_id.Value };
					var sql = "select ModalidadeGrade.mgp_id,ModalidadeGrade.mgp_descricao from ModalidadeGrade inner join produto_modalidadegrade on(ModalidadeGrade.mgp_id = produto_modalidadegrade.mgp_id) where produto_modalidadegrade.prg_id = {0}";
					foreach(var itemGrade in atributoGrade.ComandoSql(sql, parametrosGrade).ToList())
					{
						AtributosGradeProdutoDTO atributo = new AtributosGradeProdutoDTO();
						atributo.mgp_id = itemGrade.mgp_id;
						atributo.mgp_descricao = itemGrade.mgp_descricao;
						itemPedido.atributos.Add(atributo);
					}
					lista.Add(itemPedido);
				}
				else
				{ 
				lista.Add(itemPedido);
				}
			}

			return lista.AsQueryable();
		}


		/// <summary>
		/// Returns the display list for one order; only codigoPedido is passed to the SQL.
		/// </summary>
		public IQueryable<ListaPedidoItemDTO> ListarItensPedido(int codigoEmpresa, long codigoLocal, long codigoPedido)
		{
			IRepositoryBase<ListaPedidoItemDTO> pedidoItemDTO = new RepositoryBase<ListaPedidoItemDTO>(
				new MelbeTroContext());
			List<dynamic> parametros = new List<dynamic> { codigoPedido };

			// The left join keeps items whose grade is missing or inactive; for those rows the
			// subquery's ProdutoGrade columns are null, nothing matches, STRING_AGG yields null,
			// and coalesce turns descricaograde into an empty string. An item whose grade has two
			// modalities, described as A and B, gets 'A, B' or 'B, A', since no order is given.
			string sqlExecute = @"select pedidoItem.pro_id, pedidoitem.pdi_quantidade, pedidoitem.ped_id, pedidoitem.pdi_id, pedidoitem.pdi_valorunitario, pedidoitem.prg_id,produtograde.prg_ean,
                         pedidoitem.pdi_valoracrescimo, pedidoitem.pdi_valordesconto, pedidoitem.pdi_valortotal, produto.pro_descricao, produto.pro_codigo, produto.pro_ean, pedidoitem.pdi_valorfrete,
                        coalesce((select STRING_AGG(ModalidadeGrade.mgp_descricao, ', ') from ModalidadeGrade
                            left join produto_modalidadegrade on(ModalidadeGrade.mgp_id = produto_modalidadegrade.mgp_id)
                            where ProdutoGrade.pro_id = Produto.pro_id and  produto_modalidadegrade.prg_id = ProdutoGrade.prg_id
                            and ModalidadeGrade.mgp_id = produto_modalidadegrade.mgp_id
                             ),'') as descricaograde
                         from pedidoitem 
                         inner join produto on(produto.pro_id = pedidoitem.pro_id)
                         left join produtograde on(produtograde.pro_id = produto.pro_id and produtograde.prg_id = pedidoitem.prg_id and produtograde.prg_ativa = true)
                         where pedidoitem.ped_id = {0}";

			return pedidoItemDTO.ComandoSql(sqlExecute, parametros);
		}

		/// <summary>
		/// Pages the items of every order at one location for synchronization, optionally only
		/// those changed after dataSincro.
		/// </summary>
		public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
		{
			IRepositoryBase<PedidoItemPdvDTO> repository = new RepositoryBase<PedidoItemPdvDTO>(new MelbeTroContext());

			List<dynamic> parametros = new List<dynamic>();
			parametros.Add(codigoLocal);
			string sqlExecute = "SELECT PedidoItem.pdi_id, PedidoItem.ped_id,PedidoItem.prg_id, PedidoItem.pro_id, PedidoItem.pdi_quantidade, PedidoItem.pdi_valorunitario, PedidoItem.pdi_valoracrescimo, PedidoItem.pdi_valordesconto, PedidoItem.pdi_custoatual, PedidoItem.pdi_customedio, PedidoItem.pdi_nroordemcompra, PedidoItem.pdi_nroitemordemcompra, " +
                            "PedidoItem.pdi_basecalculoicms, PedidoItem.pdi_percentualicms, PedidoItem.pdi_valoricms, PedidoItem.pdi_basecalculoicmsst, PedidoItem.pdi_percentualicmsst," +
							"PedidoItem.pdi_valoricmsst, PedidoItem.pdi_basecalculoipi, PedidoItem.pdi_percentualipi, PedidoItem.pdi_valoripi, PedidoItem.pdi_ncm, PedidoItem.pdi_valorfrete," +
							"PedidoItem.pdi_valorseguro, PedidoItem.pdi_valoroutrasdespesas, PedidoItem.pdi_observacao , PedidoItem.pdi_numeroitem, " +
							"PedidoItem.pdi_qtdedevolvido, PedidoItem.pdi_qtdeentregue FROM PedidoItem, Pedido WHERE Pedido.ped_id = PedidoItem.ped_id AND Pedido.loc_id = {0}";
			// The date is added second so it lands at {1}; with no date, every item of the
			// location is returned.
			if (dataSincro != null)
			{
				parametros.Add(dataSincro);
				sqlExecute += " AND PedidoItem.data_sincro > {1}";
			}

			// Page number, page size and the sort key "+PDI_ID" go to the repository, which
			// returns one page of data together with a total.
			RetornoHttp<PedidoItemPdvDTO> retornoPedidos = repository.ComandoSqlPaginacao(sqlExecute, parametros, pagina, nroRegistros, "+PDI_ID");

			return new RetornoSincroDTO
			{
				dados = retornoPedidos.dados,
				total = retornoPedidos.total
			};
		}
	}
}
