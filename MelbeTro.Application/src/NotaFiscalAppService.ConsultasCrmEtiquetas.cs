/*
 * Reads invoices and their items for CRM screens and label printing, using raw SQL through
 * RepositoryBase<T>.ComandoSql with the rows returned as DTO lists. The client-based methods first
 * turn the client id into its pes_id and fill in missing dates. They then pass location, person
 * and dates as the positional placeholders {0} to {3*}, while other ids are joined straight into
 * the SQL text. Every method opens its own new MelbeTroContext instances, so no state is shared
 * between calls. RetornaTotaisGruposCRM runs one subgroup query per group of the company and nests
 * those subgroup totals under each group.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.DTO;
using MelbeTro.Helpers;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.DTO.Vendas;
using MelbeTro.Domain.DTO.ProdutoCRM;

namespace MelbeTro.Application
{
    public partial class NotaFiscalAppService : EntidadeDownloadAppService, INotaFiscalAppService
    {
        public List<ListaNotasFiscaisClienteCrmDTO> ListaNotasFiscaisClienteCRM(long codigoLocal, long codigoCliente, DateTime? dataInicial = null,
            DateTime? dataFinal = null)
        {
            // The filter uses the client's pes_id, not codigoCliente, because invoices reference
            // the person record.
            ClienteRepository clienteRepository = new ClienteRepository(new MelbeTroContext());
            // Nothing checks the lookup result. A codigoCliente with no client leads to a
            // NullReferenceException when pes_id is read on the next lines.
            Cliente cliente = clienteRepository.BuscarPorId(codigoCliente);
            // The order of additions must match the placeholders: {0} location, {1} pes_id, {2}
            // start date, {3} end date.
            List<object> parametros = new List<object>();
            parametros.Add(codigoLocal);
            parametros.Add(cliente.pes_id);

            // new DateTime() is 0001-01-01, so a missing start date gives a range with practically
            // no lower bound.
            if (!dataInicial.HasValue)
                dataInicial = new DateTime().ToLocalTime();

            parametros.Add(dataInicial);

            // The emission date is cast to date, so an invoice issued today compares as today at
            // midnight, which is not after DateTime.Now, and it stays in range.
            if (!dataFinal.HasValue)
                dataFinal = DateTime.Now;

            parametros.Add(dataFinal);

            // The join to notafiscalitem repeats each invoice once per item, so distinct collapses
            // them back to one row per invoice. The total comes from a correlated subquery over
            // all of that invoice's items, so the join does not multiply it.
            string query = @"select distinct notafiscal.ntf_numero, notafiscal.ntf_dataemissao, notafiscal.pes_id, ModeloDocFiscal.mdf_id, notafiscal.ntf_docfiscal,
                        (select sum((notafiscalitem.nfi_qtde * notafiscalitem.nfi_valorunitario) + coalesce(nfi_valorseguro,0) + coalesce(nfi_valorfrete,0) + coalesce(nfi_valoroutros,0) - coalesce(nfi_valordesconto,0)) 
                        from notafiscalitem where notafiscal.ntf_id = notafiscalitem.ntf_id) as ntf_totalnota
                        from notafiscal
                        inner join notafiscalitem on(notafiscalitem.ntf_id = notafiscal.ntf_id)
                        INNER JOIN seriefiscal ON(seriefiscal.ser_id = notafiscal.ser_id)
                        INNER JOIN ModeloDocFiscal ON(ModeloDocFiscal.mdf_id = SerieFiscal.mdf_id)
                        where notafiscal.loc_id = {0} and notafiscal.pes_id = {1} and cast(notafiscal.ntf_dataemissao as date) between {2} and {3}";

            // This is a separate context from the one used to load the client. The query runs only
            // through this repository.
            RepositoryBase<ListaNotasFiscaisClienteCrmDTO> repo = new RepositoryBase<ListaNotasFiscaisClienteCrmDTO>(new MelbeTroContext());

            // ToList runs the SQL at once, and the rows come back already shaped as
            // ListaNotasFiscaisClienteCrmDTO.
            return repo.ComandoSql(query, parametros).ToList();
        }

        /// <summary>
        /// The client, date defaults and parameter order are the same as in
        /// ListaNotasFiscaisClienteCRM. This query has no join to seriefiscal or ModeloDocFiscal,
        /// though, so it can return items of invoices that the invoice list leaves out.
        /// </summary>
        public List<ListaItensNotasClienteCrmDTO> ListaItensNotasClienteCRM(long codigoLocal, long codigoCliente, DateTime? dataInicial = null,
            DateTime? dataFinal = null)
        {
            RepositoryBase<ListaItensNotasClienteCrmDTO> repo = new RepositoryBase<ListaItensNotasClienteCrmDTO>(new MelbeTroContext());
            ClienteRepository clienteRepository = new ClienteRepository(new MelbeTroContext());
            Cliente cliente = clienteRepository.BuscarPorId(codigoCliente);

            // The parameter order is location, pes_id, start, end, matching {0} to {3}.
            List<object> parametros = new List<object>();
            parametros.Add(codigoLocal);
            parametros.Add(cliente.pes_id);


            // A missing start date again becomes 0001-01-01, which leaves only the end date to
            // bound the range.
            if (!dataInicial.HasValue)
                dataInicial = new DateTime().ToLocalTime();

            parametros.Add(dataInicial);

            if (!dataFinal.HasValue)
                dataFinal = DateTime.Now;

            parametros.Add(dataFinal);

            // This statement yields one row per item. nfi_valortotalitem is that item's quantity
            // times its unit price.
            string query = @"Select notafiscalitem.nfi_valordesconto, notafiscalitem.nfi_valorfrete, notafiscalitem.nfi_id,(notafiscalitem.nfi_qtde * notafiscalitem.nfi_valorunitario)as nfi_valortotalitem, notafiscalitem.ntf_id, produto.pro_descricao
                            from notafiscalitem 
                            inner join notafiscal on(notafiscal.ntf_id = notafiscalitem.ntf_id)
                            inner join produto on(produto.pro_id = notafiscalitem.pro_id)
                            where notafiscal.loc_id = {0} and notafiscal.pes_id = {1} and cast(notafiscal.ntf_dataemissao as date) between {2} and {3}";

            // Each row carries its ntf_id, so callers can group the items under the invoices from
            // the other list.
            return repo.ComandoSql(query, parametros).ToList();
        }

        //retorna os grupos com o subgrupo do cliente comprador na nota
        public List<ListaTotaisNotaPorGrupoDTO> RetornaTotaisGruposCRM(int codigoEmpresa, long codigoLocal, long codigoCliente, DateTime? dataInicial = null, DateTime? dataFinal = null)
        {
            // This one repository serves every group query in the loop below.
            RepositoryBase<ListaTotaisSubGrupoDTO> repoTotalSub = new RepositoryBase<ListaTotaisSubGrupoDTO>(new MelbeTroContext());
            // The method fills this list and returns it. It stays empty when no group has matching
            // sales.
            List<ListaTotaisNotaPorGrupoDTO> listaTotalGrupo = new List<ListaTotaisNotaPorGrupoDTO>();
            ClienteRepository clienteRepository = new ClienteRepository(new MelbeTroContext());
            Cliente cliente = clienteRepository.BuscarPorId(codigoCliente);

            List<object> parametros = new List<object>();
            parametros.Add(codigoLocal);
            parametros.Add(cliente.pes_id);

            // Groups are loaded through their own context, apart from the one that runs the
            // subgroup SQL.
            GrupoRepository grupoRepository = new GrupoRepository(new MelbeTroContext());
            List<Grupo> listaGrupo = new List<Grupo>();
            // Only groups of the given company are queried. Each group then runs its own query
            // below.
            listaGrupo = grupoRepository.Consultar(gr => gr.emp_id == codigoEmpresa).ToList();

            // The date defaults come after the group lookup but before the loop, so every group
            // query uses the same range.
            if (!dataInicial.HasValue)
                dataInicial = new DateTime().ToLocalTime();

            parametros.Add(dataInicial);

            if (!dataFinal.HasValue)
                dataFinal = DateTime.Now;

            parametros.Add(dataFinal);

            // Each group costs one database round trip. This query also requires ntf_tiponota 0,
            // ntf_tipooperacao 1 and ntf_status 1, which the two list methods do not check.
            foreach (var grupo in listaGrupo)
            {
                // The left join to subgrupo is followed by an inner join to grupo on
                // subgrupo.gru_id, so products without a subgroup never reach the totals.
                string query = @"Select sum(notafiscalitem.nfi_qtde * notafiscalitem.nfi_valorunitario) as sgp_valortotalsubgrupo, subgrupo.sgp_nome, subgrupo.sgp_id, grupo.gru_id
                            from notafiscalitem 
                            inner join notafiscal on(notafiscal.ntf_id = notafiscalitem.ntf_id)
                            inner join produto on(produto.pro_id = notafiscalitem.pro_id)
                            left join subgrupo on(subgrupo.sgp_id = produto.sgp_id)
                            inner join grupo on(grupo.gru_id = subgrupo.gru_id)
                            where notafiscal.loc_id = {0} and notafiscal.pes_id = {1}
                            and cast(notafiscal.ntf_dataemissao as date) between {2} and {3}
                            and notafiscal.ntf_tiponota = 0 and notafiscal.ntf_tipooperacao = 1"
                           + " and notafiscal.ntf_status = 1"
                            + " and grupo.gru_id = " + grupo.gru_id.ToString()
                           + @" group by subgrupo.sgp_nome, grupo.gru_id, subgrupo.sgp_id
                            order by grupo.gru_id";

                List<ListaTotaisSubGrupoDTO> listaTotSubGrupo = new List<ListaTotaisSubGrupoDTO>();
                // The same parametros list is reused on every pass unchanged. Only the gru_id
                // spliced into the text differs between queries.
                listaTotSubGrupo = repoTotalSub.ComandoSql(query, parametros).ToList();
                // A new DTO is built on every pass, but it reaches the result only when the group
                // has subgroup rows.
                ListaTotaisNotaPorGrupoDTO grupoTotais = new ListaTotaisNotaPorGrupoDTO();

                // A group with no matching items in the range is left out of the result rather
                // than returned with a zero total.
                if (listaTotSubGrupo.Count > 0)
                {
                    // The group's id and name come from the loaded Grupo entity, not from the
                    // query rows.
                    grupoTotais.gru_id = grupo.gru_id;
                    grupoTotais.gru_nome = grupo.gru_nome;
                    // The group total is the sum of its subgroup totals. For example, subgroups of
                    // 100.00 and 50.00 give 150.00.
                    grupoTotais.gru_valortotalgrupo = listaTotSubGrupo.Where(sgp => sgp.gru_id == grupo.gru_id).Sum(sgp => sgp.sgp_valortotalsubgrupo);
                    // The subgroup rows are attached as returned, one per subgroup with its own
                    // total, ordered by gru_id.
                    grupoTotais.listaTotSubGrupo = listaTotSubGrupo;

                    listaTotalGrupo.Add(grupoTotais);
                }

            }
            // Groups appear in the order the repository returned them, and only groups with sales
            // are included.
            return listaTotalGrupo;
        }

        /// <summary>
        /// tiponota picks which kind of invoice is searched, and the result is the latest one by
        /// emission date holding the product. It returns null when the product appears on no such
        /// invoice at this location.
        /// </summary>
        public DadosUltimaCompraVendaCRMDTO RetornaDadosUltimaCompraVendaCRM(long codigoLocal, long codigoProduto, int tiponota)
        {
            // Only codigoProduto goes through the parameter list. tiponota and codigoLocal are
            // written into the SQL text as numbers.
            RepositoryBase<DadosUltimaCompraVendaCRMDTO> repo = new RepositoryBase<DadosUltimaCompraVendaCRMDTO>(new MelbeTroContext());
            List<object> parametros = new List<object>
            {
                codigoProduto,
            };

            // Quantities and values are summed per invoice, so a product on several lines of one
            // invoice counts once with their totals. Freight, insurance, other charges and
            // discount go through coalesce, so a missing value counts as zero. For example, 2 ×
            // 10.00 + 5.00 freight − 3.00 discount = 22.00.
            string query = @"select NotaFiscalItem.pro_id, NotaFiscal.ntf_id, NotaFiscal.ntf_numero, NotaFiscal.ntf_dataemissao, sum(NotaFiscalItem.nfi_qtde) as nfi_qtde,
	                        sum((NotaFiscalItem.nfi_qtde * NotaFiscalItem.nfi_valorunitario) + coalesce(NotaFiscalItem.nfi_valorfrete,0) + 
                            coalesce(NotaFiscalItem.nfi_valorseguro,0) + coalesce(NotaFiscalItem.nfi_valoroutros,0) - 
                            coalesce(NotaFiscalItem.nfi_valordesconto,0)) as totalItem 
                            from NotaFiscal
                            inner join NotaFiscalItem on(NotaFiscalItem.ntf_id = NotaFiscal.ntf_id)
                            where NotaFiscalItem.pro_id = {0} and NotaFiscal.ntf_tiponota = " + tiponota.ToString() + @" and NotaFiscal.loc_id = " + codigoLocal.ToString() +
                           @" group by NotaFiscalItem.pro_id, NotaFiscal.ntf_id, NotaFiscal.ntf_numero, NotaFiscal.ntf_dataemissao  order by NotaFiscal.ntf_dataemissao desc limit 1";

            // Because of limit 1, this list holds at most one row, the invoice with the latest
            // emission date.
            List<DadosUltimaCompraVendaCRMDTO> retorno = repo.ComandoSql(query, parametros).ToList();

            // When two invoices share the latest emission date, the database decides which one is
            // returned.
            if (retorno.Count > 0)
                return retorno.First();

            return null;
        }

        /// <summary>
        /// Only the two dates are passed as parameters. The location and the optional salesperson
        /// are concatenated into the text.
        /// </summary>
        public List<RetornaVendasVendedorDTO> RetornaVendasVendedor(long codigoLocal, DateTime? dataInicial = null, DateTime? dataFinal = null, long? codigoVendedor = null)
        {

            // The repository maps each result row to a salesperson name and a net sales value.
            RepositoryBase<RetornaVendasVendedorDTO> repo = new RepositoryBase<RetornaVendasVendedorDTO>(new MelbeTroContext());

            List<object> parametros = new List<object>();

            // When no range is given, every sale up to now counts, and the same bounds apply to
            // the returns subquery.
            if (!dataInicial.HasValue)
                dataInicial = new DateTime().ToLocalTime();

            parametros.Add(dataInicial);

            if (!dataFinal.HasValue)
                dataFinal = DateTime.Now;

            parametros.Add(dataFinal);

            // Net sales are sales (ntf_tiponota 0) minus returns (ntf_tiponota 4) of the same
            // salesperson and location in the same date range. For example, 1000.00 sold and
            // 150.00 returned give 850.00. Placeholders {0} and {1} appear twice and both map to
            // the same two parameters.
            string query = @"with vendedorVendaLiquida as (
                            select NotaFiscal.loc_id, NotaFiscal.ven_id, Pessoa.pes_nome, 
                            coalesce(sum(F_ValorTotalNota(NotaFiscal.ntf_id)),0) as totalVenda, 
                            coalesce((select sum(F_ValorTotalNota(nf.ntf_id)) from NotaFiscal as nf
		                    where NotaFiscal.ven_id = nf.ven_id and  NotaFiscal.loc_id = nf.loc_id and nf.ntf_tiponota = 4 
		                    and cast(nf.ntf_dataemissao as date) between {0} and {1}),0) as totalDevolucao
                            from notafiscal 
                            left join Vendedor on(NotaFiscal.ven_id = Vendedor.ven_id)
                            left join Pessoa on(Pessoa.pes_id = Vendedor.pes_id)
                            where  NotaFiscal.loc_id = " + codigoLocal.ToString() + @"  and NotaFiscal.ntf_tiponota = 0 and cast(NotaFiscal.ntf_dataemissao as date) between {0} and {1} ";

            // The salesperson filter must be appended before the group by clause below, which
            // closes the CTE.
            if (codigoVendedor.HasValue)
                query = query + @" and NotaFiscal.ven_id = " + codigoVendedor;

            // Rows are grouped by location, ven_id and name, but only pes_nome and the net value
            // are returned, so two salespeople with the same name show up as two rows with
            // identical names. Sales with no matching Vendedor keep a null name through the left
            // joins. A salesperson with returns but no sales in the range gets no row, because the
            // subquery only runs for grouped sales.
            query = query + @" group by NotaFiscal.loc_id, NotaFiscal.ven_id, Pessoa.pes_nome) select pes_nome, (totalVenda - totalDevolucao) as valorVendaLiquida from vendedorVendaLiquida";

            // One row comes back per salesperson who had sales in the range.
            return repo.ComandoSql(query, parametros).ToList();
        }

        /// <summary>
        /// Returns one invoice's items with the sale price from the chosen price list. The inner
        /// join drops any item whose product has no entry in that list.
        /// </summary>
        public List<ListaItensNotaEtiquetaDTO> RetornaItensNotaEntrada(long codigoLocal, long idNotaFiscal, long codigoListaPreco)
        {
            RepositoryBase<ListaItensNotaEtiquetaDTO> repo = new RepositoryBase<ListaItensNotaEtiquetaDTO>(new MelbeTroContext());
            // coalesce on prg_id lets an item without a grade match a list entry without a grade.
            // For example, an item with prg_id null matches an entry with prg_id null, while
            // prg_id 7 matches only an entry with prg_id 7.
            string query = @"Select NotaFiscalItem.pro_id, Produto.pro_ean, Produto.pro_codigo, Produto.pro_codigoetiqueta, Produto.pro_descricao, Produto.pro_referencia,
                           ListaPrecoItem.lpi_valorvenda, NotaFiscalItem.nfi_qtde, NotaFiscalItem.prg_id
                           from NotaFiscalItem 
                           Inner Join Produto on(Produto.pro_id = NotaFiscalItem.pro_id)
                           Inner Join NotaFiscal on (NotaFiscal.ntf_id = NotaFiscalItem.ntf_id)
                           inner Join ListaPrecoItem on(ListaPrecoItem.pro_id = NotaFiscalItem.pro_id and coalesce(NotaFiscalItem.prg_id,0) = COALESCE(ListaPrecoItem.prg_id,0))
                           where NotaFiscalItem.ntf_id = " + idNotaFiscal.ToString() + " and NotaFiscal.loc_id = " + codigoLocal.ToString() + " and ListaPrecoItem.ltp_id = " + codigoListaPreco.ToString();

            // No parameter list is passed, because every value is already in the SQL text.
            return repo.ComandoSql(query).ToList();
        }

        /// <summary>
        /// Like RetornaItensNotaEntrada, this returns one invoice's items priced from one list, and
        /// it adds the grade's EAN and a text listing the grade's modalities.
        /// </summary>
        public List<ListaItensNotaEtqDTO> RetornaItensEtiquetaNota(long codigoLocal, long idNotaFiscal, long codigoListaPreco)
        {
            RepositoryBase<ListaItensNotaEtqDTO> repo = new RepositoryBase<ListaItensNotaEtqDTO>(new MelbeTroContext());
            // The modality joins give one row per modality, and the group by brings them back to
            // one row per item. STRING_AGG joins the descriptions alphabetically, so "M" and
            // "Azul" become "Azul, M", and coalesce gives an empty string when the item has none.
            // Two invoice lines that agree on every grouped column merge into a single row.
            string query = @"Select NotaFiscalItem.pro_id, Produto.pro_ean, Produto.pro_codigo, Produto.pro_codigoetiqueta, Produto.pro_descricao, Produto.pro_referencia,
               ListaPrecoItem.lpi_valorvenda, NotaFiscalItem.nfi_qtde, NotaFiscalItem.prg_id,produtograde.prg_ean
               ,coalesce((select STRING_AGG(modalidadeGrade.mgp_descricao, ', ' order by modalidadeGrade.mgp_descricao asc)),'') as descricaoGrade
            from NotaFiscalItem 
            Inner Join Produto on(Produto.pro_id = NotaFiscalItem.pro_id)
            Inner Join NotaFiscal on (NotaFiscal.ntf_id = NotaFiscalItem.ntf_id)
            inner Join ListaPrecoItem on(ListaPrecoItem.pro_id = NotaFiscalItem.pro_id and coalesce(NotaFiscalItem.prg_id,0) = COALESCE(ListaPrecoItem.prg_id,0))
            left join produtograde on(produtograde.prg_id = NotaFiscalItem.prg_id)
            left join produto_modalidadegrade on (produto_modalidadegrade.prg_id = produtograde.prg_id)
            left join modalidadegrade on (modalidadegrade.mgp_id = produto_modalidadegrade.mgp_id)
            where NotaFiscalItem.ntf_id = " + idNotaFiscal.ToString() + " and NotaFiscal.loc_id = " + codigoLocal.ToString() + " and ListaPrecoItem.ltp_id = " + codigoListaPreco.ToString() + @" group by NotaFiscalItem.pro_id, Produto.pro_ean, Produto.pro_codigo, Produto.pro_codigoetiqueta, Produto.pro_descricao, Produto.pro_referencia,
               ListaPrecoItem.lpi_valorvenda, NotaFiscalItem.nfi_qtde, NotaFiscalItem.prg_id,produtograde.prg_ean";

            // As in RetornaItensNotaEntrada, the query runs without a parameter list.
            return repo.ComandoSql(query).ToList();
        }
    }
}
