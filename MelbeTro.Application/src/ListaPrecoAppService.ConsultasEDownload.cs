/*
 * Reads price lists (ListaPreco) and their items by company, location and product, and builds the
 * paged set of lists sent in the PDV download. Most methods build a SQL string with numbered
 * placeholders, fill a valores list in the same order and pass both to RepositoryBase.ComandoSql,
 * returning the rows as IQueryable. The others filter through ListaPrecoRepository. Every method
 * opens its own MelbeTroContext, so calls share no state.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CSharp.RuntimeBinder;
using MelbeTro.Domain.Enuns;
using System.ComponentModel.DataAnnotations;
using MelbeTro.Domain.DTO.PdvSincro;
using MelbeTro.Domain.ValueObjects;

namespace MelbeTro.Application
{
	public partial class ListaPrecoAppService : EntidadeDownloadAppService, IListaPrecoAppService
	{
		/// <summary>
		/// Returns the company's active main lists with no location filter, unlike
		/// VerificarListaPadrao, which also checks the location.
		/// </summary>
		public IQueryable<ListaPreco> ConsultarListaPadrao(int codigoEmpresa)
		{
			ListaPrecoRepository listaPrecoRepository = new ListaPrecoRepository(new MelbeTroContext());
			return listaPrecoRepository.Consultar(l => l.emp_id == codigoEmpresa && l.ltp_ativa == true && l.ltp_principal == true);
		}

		/// <summary>
		/// Returns every list of the company that belongs to the given location or to no location,
		/// whatever its active and main flags. Each {n} placeholder reads the nth entry of valores,
		/// so the Add order must follow the placeholder numbers.
		/// </summary>
		public IQueryable<ListaPrecoItemDTO> ListarTodasListaPreco(int codigoEmpresa,long codigoLocal)
		{
			List<object> valores = new List<object>();
			valores.Add(codigoEmpresa);
			valores.Add(codigoLocal);
			var adapter = new RepositoryBase<ListaPrecoItemDTO>(new MelbeTroContext());

			string ltp = @"select ListaPreco.ltp_id, ListaPreco.ltp_nome,ListaPreco.ltp_principal
                           From ListaPreco
                           where ListaPreco.emp_id = {0} and (ListaPreco.loc_id = {1} or ListaPreco.loc_id is null)";
			return adapter.ComandoSql(ltp, valores).AsQueryable();
		}

		/// <summary>
		/// Uses the same location rule as ListarTodasListaPreco but keeps only active lists that
		/// are not main, so the main list is left out.
		/// </summary>
		public IQueryable<ListaPrecoItemDTO> ConsultarListaPreco(int codigoEmpresa,long codigoLocal)
		{
			List<object> valores = new List<object>();
			valores.Add(codigoEmpresa);
			valores.Add(codigoLocal);
			var adapter = new RepositoryBase<ListaPrecoItemDTO>(new MelbeTroContext());

			string ltp = @"select ListaPreco.ltp_id, ListaPreco.ltp_nome,ListaPreco.ltp_principal
                           From ListaPreco
                           where ListaPreco.emp_id = {0} and (ListaPreco.loc_id ={1} or ListaPreco.loc_id is null) and ListaPreco.ltp_ativa = true and ListaPreco.ltp_principal = false";
			return adapter.ComandoSql(ltp, valores).AsQueryable();
		}

		/// <summary>
		/// Returns one row per item of the product in any list of the company, for any location and
		/// whether the list is active or not. The join on Produto keeps only items whose product
		/// row exists.
		/// </summary>
		public IQueryable<ListaPrecoItemDTO> ListarListaPrecoProduto(int codigoEmpresa, long codigoProduto)
		{
			List<object> valores = new List<object>();
			valores.Add(codigoEmpresa);
			valores.Add(codigoProduto);
			var adapter = new RepositoryBase<ListaPrecoItemDTO>(new MelbeTroContext());

			string ltp = @"select ListaPreco.ltp_id, ListaPreco.ltp_nome, ListaPrecoItem.lpi_id, ListaPrecoItem.lpi_valorvenda,ListaPreco.ltp_principal, ListaPrecoItem.lpi_perccomissao,ListaPrecoItem.lpi_naocalculacomissao 
                           From ListaPreco
                           inner join ListaPrecoItem on(ListaPrecoItem.ltp_id = ListaPreco.ltp_id)
                           inner join Produto on(Produto.pro_id = ListaPrecoItem.pro_id)
                           where ListaPreco.emp_id = {0} and ListaPrecoItem.pro_id = {1}";
			return adapter.ComandoSql(ltp, valores).AsQueryable();
		}

		/// <summary>
		/// The price column can be replaced by a cost computed in the database, chosen by the
		/// fiscal operation's price type.
		/// </summary>
		public IQueryable<ListaPrecoItemDTO> ListarListaPrecoProdutoComGrade(int codigoEmpresa, long codigoLocal, long codigoProduto, long? codigoProdutoGrade = null, long? codigoOperacaoFiscal = null)
		{
			List<object> valores = new List<object>();
			valores.Add(codigoEmpresa);
			valores.Add(codigoProduto);
			// Grade and location are added even when they are not used, so that {2} and {3} keep
			// their positions. The grade may be null here.
			valores.Add(codigoProdutoGrade);
			valores.Add(codigoLocal);
			var repositoryOperacaoFiscal = new RepositoryBase<OperacaoFiscal>(new MelbeTroContext());
			var adapter = new RepositoryBase<ListaPrecoItemDTO>(new MelbeTroContext());
			OperacaoFiscal operacaoFiscal;
			string coluna = " ,ListaPrecoItem.lpi_valorvenda ";
			if (codigoOperacaoFiscal.HasValue)
			{
				operacaoFiscal = repositoryOperacaoFiscal.BuscarPorId((int)codigoOperacaoFiscal.Value);
				// PrecoProduto, or any type the switch does not list, keeps the default
				// lpi_valorvenda column.
				if (operacaoFiscal.ope_tipoprecoutilizar != (int)TipoPrecoOperacaoFiscal.PrecoProduto)
				{
					switch (operacaoFiscal.ope_tipoprecoutilizar)
					{
						case (int)TipoPrecoOperacaoFiscal.UltimoCustoOperacao:
							// For example, with product 10, location 3 and grade 7 this becomes
							// f_ultimocustoprodutoestoque(10, 3, 7, 2) aliased as lpi_valorvenda,
							// so the DTO still fills the same field.
							coluna = " ,f_ultimocustoprodutoestoque({1}, {3}, {2}, 2) as lpi_valorvenda";
							break;
						case (int)TipoPrecoOperacaoFiscal.ultimoCustoDevolucao:
							coluna = " ,f_ultimocustoprodutoestoque({1}, {3}, {2}, 1) as lpi_valorvenda ";
							break;
					}
				}
			}
			string ltp = @"select ListaPreco.ltp_id, ListaPreco.ltp_nome, ListaPrecoItem.lpi_id " + coluna +  @", ListaPreco.ltp_principal, ListaPrecoItem.lpi_perccomissao,ListaPrecoItem.lpi_naocalculacomissao
                                From ListaPreco
                                inner join ListaPrecoItem on(ListaPrecoItem.ltp_id = ListaPreco.ltp_id)
                           inner join Produto on(Produto.pro_id = ListaPrecoItem.pro_id)
                           where ListaPreco.emp_id = {0} and ListaPrecoItem.pro_id = {1}";

			// Without a grade this filter is not added, so items of every grade of the product are
			// returned.
			if (codigoProdutoGrade != null)
			{
				ltp += " and ListaPrecoItem.prg_id = {2}";
			}

			return adapter.ComandoSql(ltp, valores).AsQueryable();
		}

		/// <summary>
		/// Looks for an active main list that applies to this location or to every location. An
		/// empty result means no such list exists.
		/// </summary>
		public IQueryable<ListaPrecoItemDTO> VerificarListaPadrao(int codigoEmpresa, long codigoLocal)
		{
			List<object> valores = new List<object>();
			valores.Add(codigoEmpresa);
			valores.Add(codigoLocal);
			var adapter = new RepositoryBase<ListaPrecoItemDTO>(new MelbeTroContext());
			string ltp =@"select ListaPreco.ltp_id, ListaPreco.ltp_nome 
                            from ListaPreco 
                            where ListaPreco.ltp_ativa = true and ListaPreco.ltp_principal = true and ListaPreco.emp_id = {0} and (ListaPreco.loc_id = {1} or ListaPreco.loc_id is null)";
			return adapter.ComandoSql(ltp, valores).AsQueryable();
		}

		/// <summary>
		/// Returns the product's items in the company's main lists, whether those lists are active
		/// or not.
		/// </summary>
		public IQueryable<ListaPrecoPadraoItemDTO> ListarPrecoPadraoProduto(int codigoEmpresa, long codigoProduto)
		{
			List<object> valores = new List<object>();
			valores.Add(codigoEmpresa);
			valores.Add(codigoProduto);
			var adapter = new RepositoryBase<ListaPrecoPadraoItemDTO>(new MelbeTroContext());

			string ltp = @"select ListaPreco.ltp_id, ListaPrecoItem.lpi_id, ListaPrecoItem.pro_id, ListaPrecoItem.lpi_valorvenda 
                           From ListaPreco
                           inner join ListaPrecoItem on(ListaPrecoItem.ltp_id = ListaPreco.ltp_id)
                           where ListaPreco.emp_id = {0} and ListaPrecoItem.pro_id = {1} and ListaPreco.ltp_principal = true";
			return adapter.ComandoSql(ltp, valores).AsQueryable();
		}

		/// <summary>
		/// Runs the same query as ListarPrecoPadraoProduto, narrowed to one grade when
		/// codigoProdutoGrade has a value. The null grade is still placed at index 2 so the list
		/// matches the placeholders.
		/// </summary>
		public IQueryable<ListaPrecoPadraoItemDTO> ListarPrecoPadraoProdutoComGrade(int codigoEmpresa, long codigoProduto, long? codigoProdutoGrade = null)
		{
			List<object> valores = new List<object>();
			valores.Add(codigoEmpresa);
			valores.Add(codigoProduto);
			valores.Add(codigoProdutoGrade);
			var adapter = new RepositoryBase<ListaPrecoPadraoItemDTO>(new MelbeTroContext());

			string ltp = @"select ListaPreco.ltp_id, ListaPrecoItem.lpi_id, ListaPrecoItem.pro_id, ListaPrecoItem.lpi_valorvenda 
                           From ListaPreco
                           inner join ListaPrecoItem on(ListaPrecoItem.ltp_id = ListaPreco.ltp_id)
                           where ListaPreco.emp_id = {0} and ListaPrecoItem.pro_id = {1} and ListaPreco.ltp_principal = true";
			if (codigoProdutoGrade != null)
			{
				ltp += " and ListaPrecoItem.prg_id = {2}";
			}
			return adapter.ComandoSql(ltp, valores).AsQueryable();
		}

		/// <summary>
		/// Returns all active lists of the company, main or not, with no location filter.
		/// </summary>
		public IQueryable<ListaPreco> ConsultarListaEmpresa(int codigoEmpresa)
		{
			ListaPrecoRepository listaPrecoRepository = new ListaPrecoRepository(new MelbeTroContext());
			return listaPrecoRepository.Consultar(l => l.emp_id == codigoEmpresa && l.ltp_ativa == true);
		}

		#region RETORNO DE DADOS DOWNLOAD PARA PDV

		/// <summary>
		/// Builds one page of active lists for the PDV sync. A list qualifies when it belongs to
		/// the company or to the location; either one is enough.
		/// </summary>
		public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
		{
			var adapter = new RepositoryBase<ListaPrecoPdvDTO>(new MelbeTroContext());
			List<object> valores = new List<object>();
			valores.Add(codigoEmpresa);
			valores.Add(codigoLocal);
			string sql = @"SELECT ListaPreco.ltp_id, ListaPreco.ltp_nome, ListaPreco.ltp_datainicial, ListaPreco.ltp_datafinal, ListaPreco.ltp_principal, ListaPreco.ltp_consideradescontopgto, ListaPreco.loc_id FROM ListaPreco WHERE ListaPreco.ltp_ativa = true AND (ListaPreco.emp_id = {0} OR ListaPreco.loc_id = {1})";

			// With a sync date, only lists whose data_sincro is later are sent. The date is added
			// as the third value to match {2}.
			if (dataSincro != null)
			{
				valores.Add(dataSincro);
				sql += " AND ListaPreco.data_sincro > {2}";
			}

			// ComandoSqlPaginacao receives the page number, page size and "+ltp_id". Only its
			// dados and total are copied into the returned DTO.
			var dados = adapter.ComandoSqlPaginacao(sql, valores, pagina, nroRegistros, "+ltp_id");

			return new RetornoSincroDTO() { dados = dados.dados, total = dados.total };
		}

		#endregion

		/// <summary>
		/// Finds the company's lists that contain the product, then attaches to each list only that
		/// product's items. ListaPrecoItem therefore holds a filtered set, not every item of the
		/// list.
		/// </summary>
		public IQueryable<ListaPreco> ListasPrecoProduto(int codigoEmpresa, long codigoProduto)
		{
			var contexto = new MelbeTroContext();
			var repositoryListaPreco = new ListaPrecoRepository(contexto);
			List<object> valores = new List<object>();
			valores.Add(codigoEmpresa);
			valores.Add(codigoProduto);
			// distinct keeps one row per list when the product appears in several of its items.
			string sqlListaPreco = @" select distinct listapreco.* 
                             from listapreco 
                             inner join listaprecoitem on (listapreco.ltp_id = listaprecoitem.ltp_id)
                             where listapreco.emp_id = {0}";
			sqlListaPreco += " and listaprecoitem.pro_id = {1}";

			var listasPreco = repositoryListaPreco.ComandoSql(sqlListaPreco, valores);

			var repositoryListaPrecoItem = new ListaPrecoItemRepository(contexto);
			List<ListaPreco> listasPrecosPreenchidas = new List<ListaPreco>();
			foreach (var listaPreco in listasPreco)
			{
				// Each list is fetched again by id through the same context, and its item
				// collection is replaced with the product's items. Every list costs one lookup and
				// one item query.
				var listaPrecoPreenchida = repositoryListaPreco.BuscarPorId(listaPreco.ltp_id);
				listaPrecoPreenchida.ListaPrecoItem = repositoryListaPrecoItem.Consultar(lpi => lpi.ltp_id == listaPreco.ltp_id && lpi.pro_id == codigoProduto).ToList();
				listasPrecosPreenchidas.Add(listaPrecoPreenchida);
			}
			// The result is built in memory, so further queries on it run as LINQ to Objects, not
			// as SQL.
			return listasPrecosPreenchidas.AsQueryable();
		}
	}
}
