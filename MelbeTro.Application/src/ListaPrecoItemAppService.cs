/*
 * Manages price list items: adding, editing and deleting single items through repositories bound
 * to the service's shared context, and reading prices through new contexts or raw SQL. The SQL
 * queries use PostgreSQL syntax (ilike, ::text, STRING_AGG) and numbered placeholders that match
 * the order of the parameter list passed with them. BuscarPrecoPadraoItem picks a default price by
 * checking the store's main list before the company's. DownloadDados returns item rows for a
 * company or store one page at a time, optionally only rows changed after a sync date.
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
    public class ListaPrecoItemAppService : EntidadeDownloadAppService, IListaPrecoItemAppService
    {
        /// <summary>
        /// Shared by Incluir, Editar and Excluir; the read methods each open their own new
        /// MelbeTroContext instead.
        /// </summary>
        MelbeTroContext _contexto;
        /// <summary>
        /// When no context is passed, the service creates and keeps its own.
        /// </summary>
        public ListaPrecoItemAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }

        /// <summary>
        /// The item is inserted and saved in the same call, so each call is its own save; the last
        /// constructor argument is always passed as null.
        /// </summary>
        public ListaPrecoItem Incluir(long codigoListaPreco, long codigoProduto, Nullable<long> codigoProdutoGrade, decimal valorVenda, Nullable<decimal> percentualComissao, bool naoCalculaComissao)
        {
            ListaPrecoItemRepository repo = new ListaPrecoItemRepository(_contexto);
            ListaPrecoItem item = new ListaPrecoItem(codigoListaPreco, codigoProduto, codigoProdutoGrade, valorVenda, percentualComissao, naoCalculaComissao, null);
            repo.Inserir(item);
            repo.Salvar();
            return item;
        }

        public ListaPrecoItem Editar(Int64 codigoItemLista, decimal valorVenda, Nullable<decimal> percentualComissao, bool naoCalculaComissao)
        {
            ListaPrecoItemRepository repo = new ListaPrecoItemRepository(_contexto);
            // Only the no-commission flag, the commission percentage and the sale value change;
            // the list, product and grade of the item stay as stored.
            ListaPrecoItem item = repo.BuscarPorId(codigoItemLista);
            item.SetLpi_naoCalculaComissao(naoCalculaComissao);
            item.SetLpi_percentualComissao(percentualComissao);
            item.SetLpi_valorVenda(valorVenda);
            repo.Editar(item);
            repo.Salvar();

            return item;
        }
        public ListaPrecoItem Excluir(long codigoLista, Int64 codigoItemLista)
        {
            ListaPrecoItemRepository repo = new ListaPrecoItemRepository(_contexto);
            // Both the item id and the list id must match, so an item id belonging to a different
            // list does not match.
            ListaPrecoItem item = repo.Buscar(i => i.lpi_id == codigoItemLista && i.ltp_id == codigoLista);
            repo.Deletar(item);
            repo.Commit();
            return item;
        }

        public IQueryable<ListaPrecoItemDTO> ListarItens(long codigoLista, string filtro = null)
        {
            List<object> parametros = new List<object>();
            parametros.Add(codigoLista);
            // Parameter {1} is always added, and with a null filter it becomes "%%". It is
            // referenced only when the filter clause is appended.
            parametros.Add('%' + filtro + '%');

            RepositoryBase<ListaPrecoItemDTO> repo = new RepositoryBase<ListaPrecoItemDTO>(new MelbeTroContext());
            // DescricaoGrade joins the names of the modalities linked to the item's grade, sorted
            // alphabetically and separated by ", ". Coalesce turns it into an empty string when
            // the item has no grade or no modality is linked. The left join keeps items that have
            // no grade.
            string query = @"select ListaPrecoItem.ltp_id, ListaPrecoItem.lpi_id, ListaPrecoItem.pro_id, ListaPrecoItem.lpi_valorvenda , ListaPrecoItem.lpi_perccomissao, ListaPrecoItem.lpi_naocalculacomissao,
                           Produto.pro_ean, ProdutoGrade.prg_ean, Produto.pro_descricao, Produto.pro_codigo, ListaPrecoItem.prg_id, 
                           coalesce((select STRING_AGG(ModalidadeGrade.mgp_descricao, ', ' order by ModalidadeGrade.mgp_descricao asc) 
                           FROM ModalidadeGrade 
                           WHERE EXISTS (SELECT * FROM produto_modalidadegrade where produto_modalidadegrade.prg_id = ListaPrecoItem.prg_id and produto_modalidadegrade.mgp_id = ModalidadeGrade.mgp_id)), '') AS DescricaoGrade
                                From ListaPreco
                                inner join ListaPrecoItem on(ListaPrecoItem.ltp_id = ListaPreco.ltp_id)
                                left join ProdutoGrade on(ProdutoGrade.prg_id = ListaPrecoItem.prg_id)
                                inner join Produto on (ListaPrecoItem.pro_id = Produto.pro_id)
                                where ListaPreco.ltp_id = {0}";
            // Case-insensitive substring match on the product code cast to text, the EAN, the
            // description or the label code. For example, filtro "12" becomes "%12%" and matches
            // code 3120.
            if (!string.IsNullOrEmpty(filtro))
                query += " AND (cast(pro_codigo as text) ilike {1} or Produto.pro_ean ilike {1} or Produto.pro_descricao ilike {1} OR Produto.pro_codigoetiqueta ilike {1})";
            
            return repo.ComandoSql(query, parametros).AsQueryable();
        }

        public ListaPrecoItem BuscarPrecoItem(long codigoListaPreco, long codigoProduto, Nullable<long> codigoGrade)
        {
            ListaPrecoItemRepository repo = new ListaPrecoItemRepository(new MelbeTroContext());

            ListaPrecoItem li;
            // Without a grade, the grade column is not filtered, so an item for any grade of the
            // product can match. With a grade, only that exact grade matches.
            if (!codigoGrade.HasValue)
                li = repo.Buscar(i => i.ltp_id == codigoListaPreco && i.pro_id == codigoProduto);
            else
                li = repo.Buscar(i => i.ltp_id == codigoListaPreco && i.pro_id == codigoProduto && i.prg_id == codigoGrade);

            return li;
        }
        public decimal BuscarPrecoPadraoItem(long codigoEmpresa, long codigoLocal, long codigoProduto)
        {
            ListaPrecoItemRepository repo = new ListaPrecoItemRepository(new MelbeTroContext());
            // DefaultIfEmpty(null).First() yields null instead of throwing when no row matches,
            // which the checks below rely on.
            ListaPrecoItem preco = repo.Consultar(li => li.pro_id == codigoProduto
                && li.ListaPreco.ltp_principal == true
                && li.ListaPreco.loc_id == codigoLocal)
                .DefaultIfEmpty(null).First();
            // Falls back to the company's main list. For example, if the store's main list has no
            // item but the company's main list prices the product at 10, the result is 10; if
            // neither has it, the result is 0.
            if (preco == null)
                preco = repo.Consultar(li => li.pro_id == codigoProduto
                && li.ListaPreco.ltp_principal == true
                && li.ListaPreco.emp_id == codigoEmpresa)
                .DefaultIfEmpty(null).First();
            if (preco == null)
                return decimal.Zero;
            return preco.lpi_valorvenda;
        }
        public IEnumerable<ListaPrecoItemDTO> ListarListaPrecoItem(int codigoEmpresa, Nullable<long> codigoLocal, Nullable<long> codigoCliente, Nullable<long> codigoVendedor, Nullable<long> codigoProduto)
        {
            // The order is fixed by the placeholders: {0} company, {1} store, {2} customer, {3}
            // seller, {4} product id, {5} the same id as text.
            List<object> parametros = new List<object>();
            parametros.Add(codigoEmpresa);
            parametros.Add(codigoLocal);
            parametros.Add(codigoCliente);
            parametros.Add(codigoVendedor);
            parametros.Add(codigoProduto);
            // A nullable long with no value gives an empty string. With 789, {5} matches a product
            // code of 789 or an EAN or label code of "789".
            parametros.Add(codigoProduto.ToString());
            RepositoryBase<ListaPrecoItemDTO> repo = new RepositoryBase<ListaPrecoItemDTO>(new MelbeTroContext());
            // The ListaPreco join keeps only active lists that belong to the product's company.
            string query = "SELECT Produto.pro_id, Produto.pro_descricao, " +
 " Produto.pro_codigo, Produto.pro_referencia, Produto.pro_codigoetiqueta, Produto.pro_ean, " +
 " ListaPrecoItem.lpi_valorvenda," +
	"\tListaPreco.ltp_id, ListaPreco.ltp_nome, " +
 " ListaPreco.ltp_datainicial, ListaPreco.ltp_datafinal " +
 " FROM ListaPrecoItem" +
	 "\t inner join Produto on(ListaPrecoItem.pro_id = Produto.pro_id) " +
  "  inner join ListaPreco on(ListaPreco.emp_id = Produto.emp_id and ListaPrecoItem.ltp_id = ListaPreco.ltp_id and ListaPreco.ltp_ativa = true)";
            // The join is limited to the given customer, so listapreco_cliente.cli_id is non-null
            // only when the list is linked to that customer, which the WHERE clause tests.
            if (codigoCliente.HasValue)
                query += " left join listapreco_cliente on(listapreco_cliente.ltp_id = ListaPreco.ltp_id and listapreco_cliente.cli_id = {2}) " +
 " ";
            if (codigoVendedor.HasValue)
                query += @" left join listapreco_vendedor on(ListaPreco.ltp_id = listapreco_vendedor.ltp_id and listapreco_vendedor.ven_id = {3}) ";
            // The WHERE clause, including the company filter {0}, the validity-date window and the
            // store, customer and seller filters, is only added when a product is given; without a
            // product the query has no WHERE at all. A store keeps its own and the company-wide
            // lists; a customer or seller keeps the lists linked to them and those linked to none.
            if (codigoProduto.HasValue)
                query += " WHERE Produto.emp_id = {0} AND Produto.pro_ativo = true" +
 " AND now() between coalesce(ListaPreco.ltp_datainicial,'1900-01-01') " +
 " and coalesce(ListaPreco.ltp_datafinal,'2500-12-31')" +
 " AND (Produto.pro_codigo::text = {5} OR Produto.pro_ean = {5} OR Produto.pro_codigoetiqueta = {5} OR Produto.pro_id = {4}) " +
 (codigoLocal.HasValue ? " AND (ListaPreco.loc_id = {1} OR ListaPreco.loc_id is null)" : "") +
 (codigoCliente.HasValue ? " AND (listapreco_cliente.cli_id is not null OR not exists(select 1 from listapreco_cliente lc where lc.ltp_id = ListaPreco.ltp_id))" : "") +
 (codigoVendedor.HasValue ? " AND (listapreco_vendedor.ven_id is not null OR not exists(select 1 from listapreco_vendedor lv where lv.ltp_id = ListaPreco.ltp_id))" : "");
            
            return repo.ComandoSql(query, parametros);
        }
        /// <summary>
        /// {0} is the company and {1} the store. The join keeps lists of the company or lists of
        /// the store.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal, DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            RepositoryBase<ListaPrecoItemPdvDTO> repo = new RepositoryBase<ListaPrecoItemPdvDTO>(new MelbeTroContext());

            List<object> parametros = new List<object>();
            parametros.Add(codigoEmpresa);
            parametros.Add(codigoLocal);
            string query = "SELECT ListaPrecoItem.lpi_id, ListaPrecoItem.ltp_id, ListaPrecoItem.pro_id, ListaPrecoItem.prg_id, ListaPrecoItem.lpi_valorvenda, ListaPrecoItem.lpi_perccomissao, ListaPrecoItem.lpi_naocalculacomissao FROM ListaPrecoItem INNER JOIN ListaPreco ON (ListaPreco.ltp_id = ListaPrecoItem.ltp_id AND (ListaPreco.emp_id = {0} OR ListaPreco.loc_id = {1}))";
            if (dataSincro.HasValue)
            {
                // {2} exists only when a sync date is given, so only rows whose data_sincro is
                // later than that date are returned.
                parametros.Add(dataSincro);
                query += " WHERE ListaPrecoItem.data_sincro > {2}";
            }
            // The paging call receives pagina, nroRegistros and the sort key "+lpi_id".
            RetornoHttp<ListaPrecoItemPdvDTO> lista = repo.ComandoSqlPaginacao(query, parametros, pagina, nroRegistros, "+lpi_id");

            // Only the data and the total from the paged result are passed on.
            return new RetornoSincroDTO()
            {
                dados = lista.dados,
                total = lista.total
            };
        }
    }
}
