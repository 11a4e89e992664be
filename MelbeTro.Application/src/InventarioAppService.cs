/*
 * Keeps stock inventories per location (loc_id) in two ways. InventarioEstoque and Inventario
 * recompute each product's stock from the current month's ProdutoEstoque movements and write
 * inventory records through EstoqueAppService. The counting workflow runs over the Inventario,
 * InventarioItem and InventarioItemContagem tables: Incluir creates the header,
 * CarregarProdutosInventario bulk-loads items with their current stock, AdicionarItem and
 * ModificarItem add counts and log each one, and Finalizar turns the summed counts into
 * ProdutoEstoque rows and sets inv_conclusao, after which most item and delete methods refuse
 * changes. Most queries are raw SQL strings whose {n} placeholders index into an object list
 * passed to ComandoSql or ExecutarSql, and each listing method has a matching count method built
 * on the same joins and filters.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Web;

namespace MelbeTro.Application
{
    /// <summary>
    /// Holds no fields; every method builds its own MelbeTroContext and repositories, so state
    /// lives only in the database between calls.
    /// </summary>
    public class InventarioAppService : IInventarioAppService
    {
        /// <summary>
        /// Runs the monthly recalculation for every location that has a LocalConfigNFe record, one
        /// location at a time.
        /// </summary>
        public void InventarioEstoque()
        {

            // The repository gets a fresh context of its own, separate from the contexts
            // Inventario opens for each location.
            LocalConfigNFeRepository lcfr = new LocalConfigNFeRepository(new MelbeTroContext());

            foreach (var c in lcfr.ListarTodos())
            {
                // The empty catch drops any exception from one location so the loop goes on with
                // the next; nothing is logged or rethrown, so a failed location leaves no trace
                // here.
                try
                {
                    Inventario(c.loc_id);
                }
                catch
                {
                }
            }

        }



        /// <summary>
        /// Recomputes stock for each product of the location's company over the current calendar
        /// month and records the result through EstoqueAppService.IncluirRegistroInventario. It
        /// runs one aggregate query per product, derives average costs from the month's entries,
        /// and picks a base quantity from the month's inventory or initial-stock totals.
        /// </summary>
        public void Inventario(long localId)
        {
            #region Oct/2019
            LocalRepository lr = new LocalRepository(new MelbeTroContext());
            Local local = lr.BuscarPorId(localId);
            ProdutoAppService pas = new ProdutoAppService(null);
            // Products are chosen by the company (emp_id) of the location, so the loop also covers
            // products that have no movement at this location; their aggregates come back empty
            // and no record is written.
            IQueryable<Produto> produtos = pas.ListarTodosProdutosEmpresa(local.emp_id);
            DateTime d1 = DateTime.Now;
            DateTime firstDayMonth = new DateTime(d1.Year, d1.Month, 1);
            // Adding one month and then subtracting one day gives the month's last day; for a
            // 30-day month the range is day 1 to day 30.
            DateTime lastDayMonth = firstDayMonth.AddMonths(1).AddDays(-1);

            // Only the date part is formatted, and these strings are placed between quotes
            // straight into the SQL below.
            string firstDay = firstDayMonth.ToString("yyyy-MM-dd");
            string lastDay = lastDayMonth.ToString("yyyy-MM-dd");

            // The order of this list sets the SQL placeholders: {0} is Entrada, {1} Inventario,
            // {2} ControleEstoque and {3} EstoqueInicial. Reordering it changes which movement
            // type every subquery sums.
            List<object> listaComandos = new List<object>()
            {
                (int)TipoRegistroEstoque.Entrada,
                (int)TipoRegistroEstoque.Inventario,
                (int)TipoRegistroEstoque.ControleEstoque,
                (int)TipoRegistroEstoque.EstoqueInicial
            };

            RepositoryBase<InventarioDTO> rbi = new RepositoryBase<InventarioDTO>(new MelbeTroContext());

            // Per product, the outer select sums quantity times average cost over ControleEstoque
            // rows as valorTotalVendas. The subqueries give, for the month, the entries' value,
            // entry quantity, ControleEstoque quantity as exits, inventory quantity,
            // ICMS-inclusive and ICMS-exclusive cost sums and initial-stock quantity.
            // custoUltimaCompra is the exception: it takes the cost of the latest entry row of any
            // date.
            foreach (Produto p in produtos)
            {
                //Busco o estoque do Produto/Local em questão
                string sql = @"select sum(pre_qtde*pre_valorcustomedio) as valorTotalVendas, (select sum(pre_qtde*pre_valorcustomedio) from ProdutoEstoque where pre_dataposicao between '" + firstDay + @"' and '" + lastDay + @"' and pro_id = " + p.pro_id + @" and loc_id = " + localId + @" and
                        pre_tiporegistro = {0}) as valorTotalEntradas, 

 (select sum(pre_qtde) from ProdutoEstoque where pre_dataposicao between '" + firstDay + @"' and '" + lastDay + @"' and pro_id = " + p.pro_id + @" and loc_id = " + localId + @" and
                        pre_tiporegistro = {0}) as totalQtdEntrada,

(select sum(pre_qtde) from ProdutoEstoque where pre_dataposicao between '" + firstDay + @"' and '" + lastDay + @"' and pro_id = " + p.pro_id + @" and loc_id = " + localId + @" and
                        pre_tiporegistro = {2}) as totalQtdSaida,

(select sum(pre_qtde) from ProdutoEstoque where pre_dataposicao between '" + firstDay + @"' and '" + lastDay + @"' and pro_id = " + p.pro_id + @" and loc_id = " + localId + @" and
                        pre_tiporegistro = {1}) as inventario, 

(select sum(pre_custocomIcms) from ProdutoEstoque where pre_dataposicao between '" + firstDay + @"' and '" + lastDay + @"' and pro_id = " + p.pro_id + @" and loc_id = " + localId + @" and
                        pre_tiporegistro = {0}) as custoComIcms, 

(select sum(pre_custosemIcms) from ProdutoEstoque where pre_dataposicao between '" + firstDay + @"' and '" + lastDay + @"' and pro_id = " + p.pro_id + @" and loc_id = " + localId + @" and
                        pre_tiporegistro = {0}) as custoSemIcms, 

(select pre_custoultimacompra from ProdutoEstoque where pro_id = " + p.pro_id + @" and loc_id = " + localId + @" and
                        pre_tiporegistro = {0} order by pre_dataposicao desc limit 1) as custoUltimaCompra, 

(select sum(pre_qtde) from ProdutoEstoque where pre_dataposicao between '" + firstDay + @"' and '" + lastDay + @"' and pro_id = " + p.pro_id + @" and loc_id = " + localId + @" and
                        pre_tiporegistro = {3}) as estoqueInicial 

 from ProdutoEstoque where pre_dataposicao between '" + firstDay + @"' and '" + lastDay + @"' and
                        pre_tiporegistro = {2} and pro_id = " + p.pro_id + @" and loc_id = " + localId;
                // An aggregate select with no GROUP BY always yields exactly one row, with NULL
                // sums when nothing matches, so First() finds a row even for a product with no
                // movement.
                InventarioDTO iDto = rbi.ComandoSql(sql, listaComandos).First();

                // These start at 0 and are passed as 0 to IncluirRegistroInventario whenever the
                // matching aggregate is NULL, for example when the month has no entries.
                Nullable<decimal> customedio = 0;
                Nullable<decimal> customedioSI = 0;//Se não ter entrada
                Nullable<decimal> valortotalEntradas = 0;
                Nullable<decimal> ultimaCompra = 0;
                // The null test guards the row object; the NULL aggregates inside it are handled
                // one by one below.
                if (iDto != null)
                {
                    // NULL totals become 0 here, which the branch test further down treats as
                    // "absent".
                    decimal estoqueInicial = iDto.estoqueInicial ?? 0;
                    decimal inventario = iDto.inventario ?? 0;
                    Nullable<decimal> custocomIcms = iDto.custoComIcms;

                    if (custocomIcms != null && iDto.totalQtdEntrada != null)
                    {
                        // Divides the summed per-row ICMS-inclusive cost by the summed entry
                        // quantity, so 300 over 10 units gives 30. A total entry quantity of
                        // exactly 0 makes decimal division throw DivideByZeroException, and
                        // InventarioEstoque's catch then drops the rest of that location.
                        customedio = custocomIcms / iDto.totalQtdEntrada;
                    }

                    Nullable<decimal> custoSemIcms = iDto.custoSemIcms;

                    if (custoSemIcms != null && iDto.totalQtdEntrada != null)
                    {
                        // Same calculation as above using the ICMS-exclusive cost sum.
                        customedioSI = custoSemIcms / iDto.totalQtdEntrada;
                    }

                    Nullable<decimal> valorTotalEntradas = iDto.valorTotalEntradas;

                    if (valorTotalEntradas != null && iDto.totalQtdEntrada != null)
                    {
                        // Despite its name, the result is a weighted average unit cost: 4 units at
                        // 10 plus 6 units at 15 gives (40 + 90) / 10 = 13.
                        valortotalEntradas = valorTotalEntradas / iDto.totalQtdEntrada;
                    }

                    // Stays 0 when the product has no entry row at all at this location.
                    if (iDto.custoUltimaCompra != null)
                    {
                        ultimaCompra = iDto.custoUltimaCompra;
                    }


                    // Chooses the base quantity. With only an inventory total, inventory is the
                    // base. With only initial stock, initial stock is the base. With both,
                    // inventory wins. With both zero, nothing is written. Example: inventory 20,
                    // entries 5, exits 8 gives 20 + 5 - 8 = 17.
                    if (inventario != Decimal.Zero && estoqueInicial == Decimal.Zero)
                    {
                        decimal entradasMes = iDto.totalQtdEntrada ?? 0;
                        decimal saidasMes = iDto.totalQtdSaida ?? 0;
                        // Built from three non-null decimals, so the value is never null and
                        // .Value below cannot throw.
                        Nullable<decimal> estoquenovo = entradasMes + inventario - saidasMes;

                        // Each written record uses a new EstoqueAppService created with a null
                        // argument.
                        EstoqueAppService eas = new EstoqueAppService(null);

                        // The two nulls and the trailing null are passed through unchanged; the
                        // record is stamped with the current time and a fixed justification text.
                        eas.IncluirRegistroInventario(localId, p.pro_id, estoquenovo.Value, null, null, valortotalEntradas, ultimaCompra, customedio, customedioSI, DateTime.Now, "Registro de Inventário Gerado Automaticamente", null);
                    }
                    else if (estoqueInicial != Decimal.Zero && inventario == Decimal.Zero)
                    {
                        decimal entradasMes = iDto.totalQtdEntrada ?? 0;
                        decimal saidasMes = iDto.totalQtdSaida ?? 0;
                        // Same formula as the first branch, but the base is the month's initial
                        // stock instead of the inventory total.
                        Nullable<decimal> estoquenovo = entradasMes + estoqueInicial - saidasMes;//Tenho o estoque ideal

                        // Always true, because the sum is computed from non-null decimals.
                        if (estoquenovo != null)
                        {

                            EstoqueAppService eas = new EstoqueAppService(null);

                            eas.IncluirRegistroInventario(localId, p.pro_id, estoquenovo.Value, null, null, valortotalEntradas, ultimaCompra, customedio, customedioSI, DateTime.Now, "Registro de Inventário Gerado Automaticamente", null);
                        }
                    }
                    else if (estoqueInicial != Decimal.Zero && inventario != Decimal.Zero)
                    {
                        // Both totals are present; the inventory total is used and the initial
                        // stock is ignored.
                        decimal entradasMes = iDto.totalQtdEntrada ?? 0;
                        decimal saidasMes = iDto.totalQtdSaida ?? 0;
                        Nullable<decimal> estoquenovo = entradasMes + inventario - saidasMes;//Tenho o estoque ideal

                        EstoqueAppService eas = new EstoqueAppService(null);

                        eas.IncluirRegistroInventario(localId, p.pro_id, estoquenovo.Value, null, null, valortotalEntradas, ultimaCompra, customedio, customedioSI, DateTime.Now, "Registro de Inventário Gerado Automaticamente", null);
                    }
                }

            }
            #endregion
        }

        /// <summary>
        /// Lists the products that have Inventario-type movements at the location within a period.
        /// For each one it attaches at most one movement, the latest in that period, labelled with
        /// its month. The period comes from mes and ano, and codigoProduto narrows the list to a
        /// single product.
        /// </summary>
        public IQueryable<ProdutoDTO> ListarEstoque(long codigoLocal, int? mes, int? ano, long? codigoProduto)
        {
            // The two repositories and the location lookup each open their own context.
            RepositoryBase<InventarioDTO> r = new RepositoryBase<InventarioDTO>(new MelbeTroContext());
            RepositoryBase<ProdutoDTO> rp = new RepositoryBase<ProdutoDTO>(new MelbeTroContext());
            List<ProdutoDTO> listaProdutoDTO = new List<ProdutoDTO>();
            LocalRepository lr = new LocalRepository(new MelbeTroContext());
            Local local = lr.BuscarPorId(codigoLocal);

            List<object> l = new List<object>();
            // emp_id becomes {0} in the product query; every other value is inlined into the SQL
            // text.
            l.Add(local.emp_id);

            DateTime dataInicio, dataFinal;
            string diaInicio = "", diaFim = "";
            // Collects the optional date and product conditions that both queries below append
            // after their own WHERE clauses.
            string sql = "";


            // A null mes or ano compares as "not equal" to 0, so null with a non-zero partner
            // lands here and the (int) cast throws InvalidOperationException. Both nulls do the
            // same, and so does mes 0 with ano null, in the third block.
            if (mes != 0 && ano != 0)
            {
                dataInicio = new DateTime((int)ano, (int)mes, 1, 0, 0, 0);
                // For a 30-day month this gives day 1 at 00:00:00 up to day 30 at 23:59:59. The
                // SQL casts pre_dataposicao to a date before comparing it with these timestamp
                // strings.
                dataFinal = dataInicio.AddMonths(1).AddDays(-1).AddHours(23).AddMinutes(59).AddSeconds(59);//Agrupado por hora

                diaInicio = dataInicio.ToString("yyyy-MM-dd HH:mm:ss");
                diaFim = dataFinal.ToString("yyyy-MM-dd HH:mm:ss");

                sql += " and cast(ProdutoEstoque.pre_dataposicao as date) between '" + diaInicio + "' and '" + diaFim + "'";
            }


            // With both values 0, the window is the current calendar month.
            if (mes == 0 && ano == 0)
            {
                var mesAtual = DateTime.Now;
                dataInicio = new DateTime(mesAtual.Year, mesAtual.Month, 1, 0, 0, 0);
                dataFinal = dataInicio.AddMonths(1).AddDays(-1).AddHours(23).AddMinutes(59).AddSeconds(59);//Agrupado por hora

                diaInicio = dataInicio.ToString("yyyy-MM-dd HH:mm:ss");
                diaFim = dataFinal.ToString("yyyy-MM-dd HH:mm:ss");
                sql += " and cast(ProdutoEstoque.pre_dataposicao as date) between '" + diaInicio + "' and '" + diaFim + "'";

            }


            // With a year and no month, the window is the whole year, or only up to now when it is
            // the current year. Month set with year 0, and mes null with ano 0, match none of the
            // blocks and apply no date filter.
            if (mes == 0 && ano != 0)
            {
                var anoAtual = DateTime.Now.Year;

                if (anoAtual == ano)
                {
                    dataInicio = new DateTime((int)ano, 1, 1, 0, 0, 0);
                    var data = DateTime.Now;
                    // The bound is the current moment plus 23:59:59, not midnight plus 23:59:59.
                    // At 10:00 the end becomes 09:59:59 on the following day.
                    dataFinal = data.AddHours(23).AddMinutes(59).AddSeconds(59);//Agrupado por hora

                    diaInicio = dataInicio.ToString("yyyy-MM-dd HH:mm:ss");
                    diaFim = dataFinal.ToString("yyyy-MM-dd HH:mm:ss");
                    sql += " and cast(ProdutoEstoque.pre_dataposicao as date) between '" + diaInicio + "' and '" + diaFim + "'";

                }
                else
                {

                    dataInicio = new DateTime((int)ano, 1, 1, 0, 0, 0);
                    // A past year runs from the first day at 00:00:00 to the last day at 23:59:59.
                    dataFinal = new DateTime((int)ano, 12, 31, 23, 59, 59);//Agrupado por hora

                    diaInicio = dataInicio.ToString("yyyy-MM-dd HH:mm:ss");
                    diaFim = dataFinal.ToString("yyyy-MM-dd HH:mm:ss");

                    sql += " and cast(ProdutoEstoque.pre_dataposicao as date) between '" + diaInicio + "' and '" + diaFim + "'";
                }
            }

            // null and 0 both mean "all products".
            if (codigoProduto != null && codigoProduto != 0)
            {
                sql += " and ProdutoEstoque.pro_id = " + codigoProduto;
            }

            // DISTINCT reduces the join to one row per product. The movement type and location are
            // inlined, and the collected date and product conditions follow.
            string retorno = @"select distinct Produto.pro_codigo, Produto.pro_id, Produto.pro_descricao, Produto.pro_ean from Produto 
 inner join ProdutoEstoque on(ProdutoEstoque.pro_id = Produto.pro_id)
where Produto.emp_id = {0} and ProdutoEstoque.loc_id = " + codigoLocal + " and " +
 "ProdutoEstoque.pre_tiporegistro = " + ((int)TipoRegistroEstoque.Inventario).ToString() + sql;

            // ToList runs the query at once, before the per-product queries below.
            var produtosInventariados = rp.ComandoSql(retorno, l).ToList();

            foreach (ProdutoDTO prodEstoqueDTO in produtosInventariados)
            {


                // Repeats the same location, type and period filters for one product and keeps
                // only the newest row, so each product ends with zero or one entry in its
                // Inventario list.
                string retornoEstoques = @"select ProdutoEstoque.pre_id, ProdutoEstoque.pre_qtde, ProdutoEstoque.pro_id, ProdutoEstoque.pre_dataposicao, produto.pro_descricao from ProdutoEstoque 
 inner join produto on (produto.pro_id = produtoEstoque.pro_id) 
where ProdutoEstoque.loc_id = " + codigoLocal + " and ProdutoEstoque.pro_id = " + prodEstoqueDTO.pro_id + @"
   and ProdutoEstoque.pre_tiporegistro = " + ((int)TipoRegistroEstoque.Inventario).ToString() + sql + " order by ProdutoEstoque.pre_dataposicao desc limit 1";

                ProdutoDTO prodJ = new ProdutoDTO()
                {
                    pro_id = prodEstoqueDTO.pro_id,
                    pro_codigo = prodEstoqueDTO.pro_codigo,
                    pro_descricao = prodEstoqueDTO.pro_descricao,
                    pro_ean = prodEstoqueDTO.pro_ean,
                };

                // This call passes no parameter list because every value in retornoEstoques is
                // inlined.
                var estoquesRetorno = r.ComandoSql(retornoEstoques).ToList();

                foreach (InventarioDTO prodEstoqueDTO1 in estoquesRetorno)
                {
                    InventarioDTO InventarioDTO = new InventarioDTO()
                    {
                        pre_id = prodEstoqueDTO1.pre_id,
                        pre_qtde = prodEstoqueDTO1.pre_qtde,
                        pro_id = prodEstoqueDTO1.pro_id,
                        pre_dataposicao = prodEstoqueDTO1.pre_dataposicao,
                        pro_descricao = prodEstoqueDTO1.pro_descricao
                    };

                    DateTime dataConvert = prodEstoqueDTO1.pre_dataposicao;
                    // Both a numeric month and a label are kept on the entry for the caller.
                    InventarioDTO.mesInventarioInt = dataConvert.Month;
                    // The MMM format gives the abbreviated month name in the current thread
                    // culture, which is then upper-cased.
                    InventarioDTO.mesInventario = string.Format("{0:MMM}", dataConvert).ToUpper();

                    prodJ.Inventario.Add(InventarioDTO);
                };
                listaProdutoDTO.Add(prodJ);
            }

            // The result is an in-memory list wrapped as IQueryable; all database work is already
            // done by this point.
            return listaProdutoDTO.AsQueryable();

        }

        /// <summary>
        /// Passes the dynamic payload to EstoqueAppService.IncluirInventario and always returns
        /// null, whatever that call does.
        /// </summary>
        public ProdutoEstoque IncluirEstoque(dynamic inventario)
        {
            EstoqueAppService eas = new EstoqueAppService(null);
            eas.IncluirInventario(inventario);

            return null;
        }

        /// <summary>
        /// Same as IncluirEstoque but delegates to IncluirInventarioNew; it also always returns
        /// null.
        /// </summary>
        public ProdutoEstoque IncluirEstoqueNew(dynamic inventario)
        {
            EstoqueAppService eas = new EstoqueAppService(null);
            eas.IncluirInventarioNew(inventario);

            return null;
        }

        /// <summary>
        /// Returns the EstoqueInicial movements of a product at a location, limited to products of
        /// the given company by the join, and narrowed to one grade when produtoCodigoGrade is
        /// given.
        /// </summary>
        public IQueryable<ListaProdutoEstoqueDTO> ListaProdutoCodigo(int codigoEmpresa, long codigoLocal, long codigoProduto, long? produtoCodigoGrade = null)
        {
            #region Oct/2019
            RepositoryBase<ListaProdutoEstoqueDTO> r = new RepositoryBase<ListaProdutoEstoqueDTO>(new MelbeTroContext());

            // possuiGrade is 1 when any ProdutoGrade row exists for the product and 0 otherwise,
            // because COALESCE turns the empty subquery into 0. Every value is inlined into the
            // text.
            string sql = @"select ProdutoEstoque.pre_id, ProdutoEstoque.pro_id,ProdutoEstoque.prg_id, ProdutoEstoque.pre_qtde, ProdutoEstoque.pre_dataposicao, ProdutoEstoque.pre_valorcustomedio, ProdutoEstoque.pre_custocomicms, ProdutoEstoque.pre_custosemicms, 
 ProdutoEstoque.pre_custoultimacompra, ProdutoEstoque.pre_tiporegistro, ProdutoEstoque.loc_id, Produto.pro_descricao, ProdutoEstoque.pre_justificativa, 
 coalesce((select distinct 1 from ProdutoGrade where Produto.pro_id = ProdutoGrade.pro_id),0)  as possuiGrade from ProdutoEstoque 
 inner join Produto on(Produto.pro_id = ProdutoEstoque.pro_id AND Produto.emp_id = " + codigoEmpresa + @") where ProdutoEstoque.pro_id = " + codigoProduto + " and ProdutoEstoque.loc_id = " + codigoLocal + " and ProdutoEstoque.pre_tiporegistro = " + (int)TipoRegistroEstoque.EstoqueInicial + " ";

            // A null grade adds no condition, so rows of every grade and of no grade are all
            // returned.
            if (produtoCodigoGrade != null)
            {
                sql = sql + " and ProdutoEstoque.prg_id = " + produtoCodigoGrade;
            }

            // ToList materializes the rows before wrapping them as IQueryable.
            return r.ComandoSql(sql).ToList().AsQueryable();
            #endregion
        }

        /// <summary>
        /// Creates an inventory header for a location, stamps the user and the current time, and
        /// assigns the next sequential number within that location.
        /// </summary>
        public Inventario Incluir(long codigoLocal, long usuarioId, Inventario inventario)
        {
            InventarioRepository r = new InventarioRepository(new MelbeTroContext());

            inventario.loc_id = codigoLocal;
            inventario.usu_id = usuarioId;
            inventario.inv_datainclusao = DateTime.Now;
            // The number is the location's current row count plus one: with 3 inventories the new
            // one gets 4. Because Excluir removes rows, the count can fall, so after deleting one
            // of 4 inventories the next one gets 4 again.
            string sql = string.Format("SELECT COUNT(inv_id) AS TotalRegistros FROM Inventario WHERE loc_id = {0}", codigoLocal);
            RepositoryBase<NroRegistrosDTO> rb2 = new RepositoryBase<NroRegistrosDTO>(new MelbeTroContext());
            NroRegistrosDTO t = rb2.ComandoSql(sql).First();
            int retorno = t.TotalRegistros;
            retorno = retorno + 1;
            inventario.inv_numero = retorno;
            // The user is loaded only to build the default description; u.usu_nome is read without
            // a null check.
            UsuarioAppService uas = new UsuarioAppService(null);
            Usuario u = uas.RetornaUsuario(usuarioId);
            // A caller-supplied description is kept; otherwise the text includes the creation time
            // as dd/MM/yyyy HH:mm and the user's name.
            if (string.IsNullOrEmpty(inventario.inv_descricao))
                inventario.inv_descricao = "Inventário de estoque criado em " + inventario.inv_datainclusao.ToString("dd/MM/yyyy HH:mm") + " por " + u.usu_nome;
            // Commit persists the insert, and the same object is returned to the caller with
            // inv_numero and the stamps filled in.
            r.Inserir(inventario);
            r.Commit();

            return inventario;
        }

        /// <summary>
        /// Replaces an inventory with the object the caller passes, after checking that an
        /// inventory with that id exists at the location.
        /// </summary>
        public Inventario Editar(long codigoLocal, Inventario inventario)
        {
            InventarioRepository r = new InventarioRepository(new MelbeTroContext());
            // The lookup only proves existence; the loaded entity is discarded on the next lines.
            Inventario inv = r.Buscar(i => i.loc_id == codigoLocal && i.inv_id == inventario.inv_id);
            if (inv == null)
                throw new Exception("Não foi possível alterar o inventário. Registro não encontrado na base de dados");

            // Only loc_id is forced. Every other field, including inv_numero, usu_id and
            // inv_conclusao, comes from the caller's object as sent.
            inventario.loc_id = codigoLocal;
            inv = inventario;
            r.Editar(inv);
            r.Commit();
            return inv;
        }

        /// <summary>
        /// Deletes an open inventory together with its items and their count rows; concluded
        /// inventories and ids from another location raise exceptions instead.
        /// </summary>
        public bool Excluir(long codigoLocal, long inventarioId)
        {
            InventarioRepository r = new InventarioRepository(new MelbeTroContext());
            Inventario inventario = r.Buscar(i => i.loc_id == codigoLocal && i.inv_id == inventarioId);
            if (inventario == null)
                throw new Exception("Não foi possível excluir o inventário. Registro não encontrado na base de dados");

            // Once Finalizar has set inv_conclusao, the inventory can no longer be deleted.
            if (inventario.inv_conclusao != null)
                throw new Exception("Não é possível excluir um inventário já concluído!");

            // Count rows go first, then items, then the header, so rows that point to a parent are
            // removed before that parent. DELETE ... USING is PostgreSQL syntax that deletes
            // through a join with InventarioItem.
            r.ExecutarSql(string.Format("DELETE FROM InventarioItemContagem " +
                " USING InventarioItem where InventarioItemContagem.ivi_id = InventarioItem.ivi_id AND InventarioItem.inv_id = {0}", inventarioId));
            r.ExecutarSql(string.Format("DELETE FROM InventarioItem WHERE inv_id = {0}", inventarioId));
            r.Deletar(inventario);
            r.Commit();

            return true;
        }

        /// <summary>
        /// Returns one inventory header with the creator's name and totals taken from its items, or
        /// null when the id does not exist at the location.
        /// </summary>
        public ListaInventarioDTO DadosInventario(long codigoLocal, long inventarioId)
        {

            RepositoryBase<ListaInventarioDTO> r = new RepositoryBase<ListaInventarioDTO>(new MelbeTroContext());

            List<object> l = new List<object>();
            l.Add(codigoLocal);
            l.Add(inventarioId);

            // qtdeFalta adds up the absolute negative differences and qtdeSobra the positive ones:
            // differences of -3, -2 and +4 give a shortage of 5 and a surplus of 4. These totals
            // read the stored columns, not the count rows.
            string sql = @"SELECT Inventario.inv_id, Inventario.inv_numero, Usuario.usu_nome, Inventario.inv_descricao, Inventario.inv_datainclusao, Inventario.inv_conclusao, Inventario.inv_observacoes, 
                (SELECT COALESCE(SUM(ivi_estoqueatual), 0) FROM InventarioItem WHERE InventarioItem.inv_id = Inventario.inv_id) as qtdeEstoque, 
                (SELECT COALESCE(SUM(ivi_estoqueanterior), 0) FROM InventarioItem WHERE InventarioItem.inv_id = Inventario.inv_id) as qtdeEstoqueAnterior, 
                (SELECT ABS(COALESCE(SUM(ivi_diferencaestoque), 0)) FROM InventarioItem WHERE InventarioItem.inv_id = Inventario.inv_id AND InventarioItem.ivi_diferencaestoque < 0) as qtdeFalta, 
                (SELECT ABS(COALESCE(SUM(ivi_diferencaestoque), 0)) FROM InventarioItem WHERE InventarioItem.inv_id = Inventario.inv_id AND InventarioItem.ivi_diferencaestoque > 0) as qtdeSobra FROM Inventario
                INNER JOIN Usuario ON (Usuario.usu_id = Inventario.usu_id) WHERE Inventario.loc_id = {0} AND Inventario.inv_id = {1}";
            // DefaultIfEmpty(null).FirstOrDefault() returns null instead of throwing when no
            // header matches.
            return r.ComandoSql(sql, l).DefaultIfEmpty(null).FirstOrDefault();
        }

        /// <summary>
        /// Lists an inventory's items with product data, a grade label, and the current quantity
        /// summed from the count rows. filtro, ordem and paging are optional.
        /// </summary>
        public IQueryable<ListaInventarioItensDTO> ListarItens(int codigoEmpresa, long codigoLocal, long inventarioId, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null)
        {
            RepositoryBase<ListaInventarioItensDTO> r = new RepositoryBase<ListaInventarioItensDTO>(new MelbeTroContext());

            List<object> l = new List<object>();
            l.Add(codigoLocal);
            l.Add(inventarioId);

            // The grade label joins the descriptions of the grade's modalities with spaces and
            // falls back to '' for items without a grade. ivi_estoqueatual here is recomputed from
            // InventarioItemContagem rather than read from the stored column.
            string sql = @"SELECT InventarioItem.ivi_id, InventarioItem.pro_id, Produto.pro_codigo, Produto.pro_descricao, InventarioItem.prg_id, 
                            coalesce((select STRING_AGG(ModalidadeGrade.mgp_descricao, ' ') from produto_modalidadegrade
                            inner join ModalidadeGrade on (ModalidadeGrade.mgp_id = produto_modalidadegrade.mgp_id)    
                            where (produto_modalidadegrade.prg_id = Produtograde.prg_id)), '') as grade,
                            InventarioItem.ivi_estoqueanterior,
                         (SELECT COALESCE(SUM(iic_quantidade), 0) FROM InventarioItemContagem WHERE InventarioItemContagem.ivi_id = InventarioItem.ivi_id) AS ivi_estoqueatual FROM InventarioItem
                         INNER JOIN Produto ON (Produto.pro_id = InventarioItem.pro_id AND Produto.emp_id = " + codigoEmpresa + @")
                         LEFT JOIN ProdutoGrade on(ProdutoGrade.prg_id = InventarioItem.prg_id)
                         INNER JOIN Inventario ON (InventarioItem.inv_id = Inventario.inv_id AND Inventario.loc_id = {0} AND Inventario.inv_id = {1})";

            // The query has no WHERE clause of its own, so the filter starts one right after the
            // closing parenthesis of the last join. {2} is an exact match on EAN, label code or
            // reference, {3} a case-insensitive substring match on the description, and {4} the
            // product code.
            if (!string.IsNullOrEmpty(filtro))
            {
                l.Add(filtro);
                sql += "WHERE Produto.pro_ean = {2} OR Produto.pro_codigoetiqueta = {2} OR Produto.pro_referencia = {2}";

                l.Add("%" + filtro + "%");
                sql += " OR Produto.pro_descricao ilike {3}";

                var cod = TextoHelper.RetornaNumeros(filtro);
                if (!string.IsNullOrEmpty(cod))
                {
                    // long.Parse throws FormatException or OverflowException when the text
                    // returned by RetornaNumeros is not a number within long range.
                    long codigo = long.Parse(cod);
                    l.Add(codigo);
                    sql += " OR Produto.pro_codigo = {4}";
                }

            }

            // ordem is a direction sign followed by a column name. "+pro_descricao" gives ORDER BY
            // pro_descricao ASC, and any other first character gives DESC. The rest must match the
            // regex, and a single-character ordem fails it, so no ORDER BY is added.
            if (!string.IsNullOrEmpty(ordem) && Regex.IsMatch(ordem.Substring(1), @"^[A-Za-z0-9_\.]+$"))
            {
                sql += " ORDER BY " + ordem.Substring(1, (ordem.Length - 1)) + " " + ((ordem.Substring(0, 1) == "+") ? "ASC" : "DESC");

                // Paging is added only together with an ORDER BY: page 3 with 20 rows gives OFFSET
                // 40 ROWS FETCH NEXT 20 ROWS ONLY. Page 0 gives a negative offset.
                if (pagina != null && nroRegistros != null)
                {
                    sql += " OFFSET " + (pagina - 1) * nroRegistros + " ROWS FETCH NEXT " + nroRegistros + " ROWS ONLY";
                }
            }

            // The parameter list is passed in order, so each placeholder index must match the
            // position of its value in l.
            return r.ComandoSql(sql, l);

        }

        /// <summary>
        /// Counts the items ListarItens would return for the same filter, using the same joins
        /// minus the grade join.
        /// </summary>
        public int TotalRegistrosListarItens(int codigoEmpresa, long codigoLocal, long inventarioId, string filtro = null)
        {
            RepositoryBase<NroRegistrosDTO> r = new RepositoryBase<NroRegistrosDTO>(new MelbeTroContext());

            List<object> l = new List<object>();
            l.Add(codigoLocal);
            l.Add(inventarioId);

            string sql = @"SELECT COUNT(InventarioItem.ivi_id) AS TotalRegistros FROM InventarioItem
                         INNER JOIN Produto ON (Produto.pro_id = InventarioItem.pro_id AND Produto.emp_id = " + codigoEmpresa + @")
                         INNER JOIN Inventario ON (InventarioItem.inv_id = Inventario.inv_id AND Inventario.loc_id = {0} AND Inventario.inv_id = {1})";

            if (!string.IsNullOrEmpty(filtro))
            {
                l.Add(filtro);
                sql += "WHERE Produto.pro_ean = {2} OR Produto.pro_codigoetiqueta = {2} OR Produto.pro_referencia = {2}";

                // This pattern has only a leading %, so "caixa" matches descriptions that end in
                // "caixa", while ListarItens matches it anywhere in the description.
                l.Add("%" + filtro);
                sql += " OR Produto.pro_descricao ilike {3}";

                var cod = TextoHelper.RetornaNumeros(filtro);
                if (!string.IsNullOrEmpty(cod))
                {
                    long codigo = long.Parse(cod);
                    l.Add(codigo);
                    sql += " OR Produto.pro_codigo = {4}";
                }
            }

            // COUNT always returns one row, so First() does not fail.
            return r.ComandoSql(sql, l).First().TotalRegistros;

        }

        /// <summary>
        /// Lists every individual count entry of an inventory with product, grade label, user,
        /// quantity and timestamp; ordering and paging follow the same rules as ListarItens.
        /// </summary>
        public IQueryable<LogInventarioContagemDTO> LogContagemItens(int codigoEmpresa, long codigoLocal, long inventarioId, string filtro = null, string ordem = null, int? pagina = null, int? nroRegistros = null)
        {
            RepositoryBase<LogInventarioContagemDTO> r = new RepositoryBase<LogInventarioContagemDTO>(new MelbeTroContext());

            List<object> l = new List<object>();
            l.Add(codigoLocal);
            l.Add(inventarioId);

            // Each row is one InventarioItemContagem record, so an item counted three times
            // appears three times.
            string sql = @"SELECT Produto.pro_codigo, Produto.pro_descricao, 
                           coalesce((select STRING_AGG(ModalidadeGrade.mgp_descricao, ' ') from produto_modalidadegrade
                           inner join ModalidadeGrade on (ModalidadeGrade.mgp_id = produto_modalidadegrade.mgp_id)    
                           where (produto_modalidadegrade.prg_id = Produtograde.prg_id)), '') as grade,
                           Usuario.usu_nome, InventarioItemContagem.iic_quantidade, InventarioItemContagem.iic_datahora FROM InventarioItemContagem
                           INNER JOIN InventarioItem ON (InventarioItemContagem.ivi_id = InventarioItem.ivi_id)
                           INNER JOIN Inventario ON (Inventario.inv_id = InventarioItem.inv_id AND Inventario.loc_id = {0} AND Inventario.inv_id = {1})
                           INNER JOIN Produto ON (Produto.pro_id = InventarioItem.pro_id AND Produto.emp_id = " + codigoEmpresa + @")
                           LEFT JOIN ProdutoGrade on(ProdutoGrade.prg_id = InventarioItem.prg_id) 
                           INNER JOIN Usuario ON (Usuario.usu_id = InventarioItemContagem.usu_id)";

            // Only the description is searched here, with a leading % only, so the text must end
            // the description.
            if (!string.IsNullOrEmpty(filtro))
            {
                l.Add("%" + filtro);
                sql += " WHERE Produto.pro_descricao ilike {2}";
            }

            if (!string.IsNullOrEmpty(ordem) && Regex.IsMatch(ordem.Substring(1), @"^[A-Za-z0-9_\.]+$"))
            {
                sql += " ORDER BY " + ordem.Substring(1, (ordem.Length - 1)) + " " + ((ordem.Substring(0, 1) == "+") ? "ASC" : "DESC");

                if (pagina != null && nroRegistros != null)
                {
                    sql += " OFFSET " + (pagina - 1) * nroRegistros + " ROWS FETCH NEXT " + nroRegistros + " ROWS ONLY";
                }
            }

            return r.ComandoSql(sql, l);
        }

        /// <summary>
        /// Counts the rows LogContagemItens returns for the same filter; the product join keeps
        /// only products of the company.
        /// </summary>
        public int TotalRegistrosLogContagemItens(int codigoEmpresa, long codigoLocal, long inventarioId, string filtro = null)
        {
            RepositoryBase<NroRegistrosDTO> r = new RepositoryBase<NroRegistrosDTO>(new MelbeTroContext());

            List<object> l = new List<object>();
            l.Add(codigoLocal);
            l.Add(inventarioId);

            string sql = @"SELECT COUNT(InventarioItemContagem.iic_id) AS TotalRegistros FROM InventarioItemContagem
                           INNER JOIN InventarioItem ON (InventarioItemContagem.ivi_id = InventarioItem.ivi_id)
                           INNER JOIN Inventario ON (Inventario.inv_id = InventarioItem.inv_id AND Inventario.loc_id = {0} AND Inventario.inv_id = {1})
                           INNER JOIN Produto ON (Produto.pro_id = InventarioItem.pro_id AND Produto.emp_id = " + codigoEmpresa + @")";

            if (!string.IsNullOrEmpty(filtro))
            {
                l.Add("%" + filtro);
                sql += " WHERE Produto.pro_descricao ilike {2}";
            }

            return r.ComandoSql(sql, l).First().TotalRegistros;
        }

        /// <summary>
        /// Lists a location's inventories with the same totals as DadosInventario, filtered by
        /// text, creation date and conclusion date, with optional ordering and paging.
        /// </summary>
        public IQueryable<ListaInventarioDTO> Listar(long codigoLocal, string filtro = null, DateTime? dataInclusao = null, DateTime? dataConclusao = null, string ordem = null, int? pagina = null, int? nroRegistros = null)
        {
            RepositoryBase<ListaInventarioDTO> r = new RepositoryBase<ListaInventarioDTO>(new MelbeTroContext());

            List<object> l = new List<object>();
            l.Add(codigoLocal);

            string sql = @"SELECT Inventario.inv_id, Inventario.inv_numero, Usuario.usu_nome, Inventario.inv_descricao, Inventario.inv_datainclusao, Inventario.inv_conclusao, Inventario.inv_observacoes, 
                (SELECT COALESCE(SUM(ivi_estoqueatual), 0) FROM InventarioItem WHERE InventarioItem.inv_id = Inventario.inv_id) as qtdeEstoque, 
                (SELECT COALESCE(SUM(ivi_estoqueanterior), 0) FROM InventarioItem WHERE InventarioItem.inv_id = Inventario.inv_id) as qtdeEstoqueAnterior, 
                (SELECT ABS(COALESCE(SUM(ivi_diferencaestoque), 0)) FROM InventarioItem WHERE InventarioItem.inv_id = Inventario.inv_id AND InventarioItem.ivi_diferencaestoque < 0) as qtdeFalta, 
                (SELECT ABS(COALESCE(SUM(ivi_diferencaestoque), 0)) FROM InventarioItem WHERE InventarioItem.inv_id = Inventario.inv_id AND InventarioItem.ivi_diferencaestoque > 0) as qtdeSobra FROM Inventario
                INNER JOIN Usuario ON (Usuario.usu_id = Inventario.usu_id) WHERE Inventario.loc_id = {0}";

            if (!string.IsNullOrEmpty(filtro))
            {
                // {1} always holds the description pattern when filtro is given, so any date
                // placeholders that follow start at {2} or {3}.
                l.Add("%" + filtro + "%");
                // The {1} holds the description pattern with its wildcards.
                sql += " AND (Inventario.inv_descricao ilike {1}";

                var numero = TextoHelper.RetornaNumeros(filtro);

                if (!string.IsNullOrEmpty(numero))
                {
                    l.Add(int.Parse(numero));
                    // This OR is grouped with the description filter inside parentheses, so the
                    // location filter still applies.
                    sql += " OR Inventario.inv_numero = {2}";
                }
                sql += ")";
            }

            // The index is taken from the list size after the add, so it follows whatever came
            // before: with no filtro the creation date is {1}, and with a filtro that contains
            // digits it is {3}.
            if (dataInclusao != null)
            {
                l.Add(dataInclusao);
                sql += " AND Inventario.inv_datainclusao >= {" + (l.Count - 1).ToString() + "}";
            }

            // Inventories that are still open have a NULL inv_conclusao, which never satisfies <=,
            // so setting this filter hides them.
            if (dataConclusao != null)
            {
                l.Add(dataConclusao);
                sql += " AND Inventario.inv_conclusao <= {" + (l.Count - 1).ToString() + "}";
            }

            // Same ordering and paging rules as ListarItens.
            if (!string.IsNullOrEmpty(ordem) && Regex.IsMatch(ordem.Substring(1), @"^[A-Za-z0-9_\.]+$"))
            {
                sql += " ORDER BY " + ordem.Substring(1, (ordem.Length - 1)) + " " + ((ordem.Substring(0, 1) == "+") ? "ASC" : "DESC");

                if (pagina != null && nroRegistros != null)
                {
                    sql += " OFFSET " + (pagina - 1) * nroRegistros + " ROWS FETCH NEXT " + nroRegistros + " ROWS ONLY";
                }
            }

            return r.ComandoSql(sql, l);
        }

        /// <summary>
        /// Counts inventories for the same inputs as Listar.
        /// </summary>
        public int TotalRegistros(long codigoLocal, string filtro = null, DateTime? dataInclusao = null, DateTime? dataConclusao = null)
        {
            List<object> l = new List<object>();
            l.Add(codigoLocal);

            RepositoryBase<NroRegistrosDTO> r = new RepositoryBase<NroRegistrosDTO>(new MelbeTroContext());

            string sql = @"SELECT COUNT(inv_id) AS TotalRegistros FROM Inventario WHERE Inventario.loc_id = {0}";

            if (!string.IsNullOrEmpty(filtro))
            {
                l.Add("%" + filtro + "%");
                // The number test here is joined with AND, not with an OR in parentheses as in
                // Listar. A filter such as "inv 12" therefore counts only inventories whose
                // description contains the text and whose number is 12.
                sql += " AND Inventario.inv_descricao ilike {1}";

                var numero = TextoHelper.RetornaNumeros(filtro);

                if (!string.IsNullOrEmpty(numero))
                {
                    l.Add(int.Parse(numero));
                    sql += " AND Inventario.inv_numero = {2}";
                }
            }

            if (dataInclusao != null)
            {
                l.Add(dataInclusao);
                // Placeholder indexes follow the list size, as in Listar.
                sql += " AND Inventario.inv_datainclusao >= {" + (l.Count - 1).ToString() + "}";
            }

            if (dataConclusao != null)
            {
                l.Add(dataConclusao);
                sql += " AND Inventario.inv_conclusao <= {" + (l.Count - 1).ToString() + "}";
            }

            // COUNT always returns one row, so First() does not fail.
            return r.ComandoSql(sql, l).First().TotalRegistros;

        }

        /// <summary>
        /// Bulk-loads into an inventory every company product not already in it, optionally
        /// narrowed by brand, group and subgroup. Each row starts with the current stock as the
        /// previous quantity, a count of 0, and a difference equal to minus that stock.
        /// </summary>
        public bool CarregarProdutosInventario(int codigoEmpresa, long codigoLocal, long inventarioId, long? marcaId = null, long? grupoProdutoId = null, long? subgrupoProdutoId = null)
        {
            InventarioRepository r = new InventarioRepository(new MelbeTroContext());

            //Carregando o Inventario/Testando
            var inventario = r.Buscar(i => i.loc_id == codigoLocal && i.inv_id == inventarioId);

            if (inventario == null)
                throw new Exception("O inventário informado não foi loalizado na base de dados");

            List<object> listaBase = new List<object>();
            listaBase.Add(codigoLocal); //{0}
            listaBase.Add(codigoEmpresa); //{1}

            // Graded products get one item per ProdutoGrade row. Mode arguments 1 to 5 of
            // F_UltimoCustoProdutoEstoque fill the five cost columns in the order they are listed
            // in the insert.
            string sqlComGrade = @"INSERT INTO InventarioItem(inv_id, pro_id, prg_id, ivi_estoqueanterior, ivi_estoqueatual, ivi_dataposicao, ivi_diferencaestoque, ivi_customedio, ivi_custoultimacompra, ivi_custocomicms, ivi_custosemicms, ivi_valorcustoinformado) 
SELECT " + inventarioId + @" AS inv_id, Produto.pro_id, ProdutoGrade.prg_id, coalesce((SELECT F_QtdeEstoque(Produto.pro_id, {0}, ProdutoGrade.prg_id)),0) as ivi_estoqueanterior,
    0 as ivi_estoqueatual, null as ivi_dataposicao, 0 - coalesce((SELECT F_QtdeEstoque(Produto.pro_id, {0}, ProdutoGrade.prg_id)),0) as ivi_diferencaestoque,
    (SELECT F_UltimoCustoProdutoEstoque(Produto.pro_id, {0}, ProdutoGrade.prg_id, 1)) as ivi_customedio, 
    (SELECT F_UltimoCustoProdutoEstoque(Produto.pro_id, {0}, ProdutoGrade.prg_id, 2)) as ivi_custoultimacompra, 
    (SELECT F_UltimoCustoProdutoEstoque(Produto.pro_id, {0}, ProdutoGrade.prg_id, 3)) as ivi_custocomicms, 
    (SELECT F_UltimoCustoProdutoEstoque(Produto.pro_id, {0}, ProdutoGrade.prg_id, 4)) as ivi_custosemicms, 
    (SELECT F_UltimoCustoProdutoEstoque(Produto.pro_id, {0}, ProdutoGrade.prg_id, 5)) as ivi_valorcustoinformado from produto 
 INNER JOIN ProdutoGrade ON (ProdutoGrade.pro_id = Produto.pro_id) where produto.emp_id = {1} and produto.pro_usagrade = true";

            // Ungraded products get one item with a null grade. The last alias differs from the
            // target column, but INSERT ... SELECT maps values by position, so the value still
            // goes into ivi_valorcustoinformado.
            string sqlSemGrade = @"INSERT INTO InventarioItem(inv_id, pro_id, prg_id, ivi_estoqueanterior, ivi_estoqueatual, ivi_dataposicao, ivi_diferencaestoque, ivi_customedio, ivi_custoultimacompra, ivi_custocomicms, ivi_custosemicms, ivi_valorcustoinformado) 
SELECT " + inventarioId + @" AS inv_id, Produto.pro_id, null AS prg_id, coalesce((SELECT F_QtdeEstoque(Produto.pro_id, {0}, null)),0) as ivi_estoqueanterior, 0 as ivi_estoqueatual, 
         null as ivi_dataposicao, 0 - coalesce((SELECT F_QtdeEstoque(Produto.pro_id, {0}, null)),0) as ivi_diferencaestoque, 
	    (SELECT F_UltimoCustoProdutoEstoque(Produto.pro_id, {0}, null, 1)) as ivi_customedio, (SELECT F_UltimoCustoProdutoEstoque(Produto.pro_id, {0}, null, 2)) as ivi_custoultimacompra, 
	    (SELECT F_UltimoCustoProdutoEstoque(Produto.pro_id, {0}, null, 3)) as ivi_custocomicms, (SELECT F_UltimoCustoProdutoEstoque(Produto.pro_id, {0}, null, 4)) as ivi_custosemicms, 
	    (SELECT F_UltimoCustoProdutoEstoque(Produto.pro_id, {0}, null, 5)) as ivi_custogerencial from produto where produto.emp_id = {1} and produto.pro_usagrade = false";

            //Adicionando filtros

            string sqlFiltro = string.Empty;

            // Filter placeholders are numbered from the list size, so with a brand and a subgroup
            // the brand becomes {2} and the subgroup {3}. Both statements share the list and the
            // filter text, so the indexes match in each.
            if (marcaId != null)
            {
                listaBase.Add(marcaId.Value);
                sqlFiltro = sqlFiltro + " AND Produto.mar_id = {" + (listaBase.Count - 1).ToString() + "}";
            }

            if (grupoProdutoId != null)
            {
                listaBase.Add(grupoProdutoId.Value);
                sqlFiltro = sqlFiltro + " AND Produto.gru_id = {" + (listaBase.Count - 1).ToString() + "}";
            }

            if (subgrupoProdutoId != null)
            {
                listaBase.Add(subgrupoProdutoId.Value);
                sqlFiltro = sqlFiltro + " AND Produto.sgp_id = {" + (listaBase.Count - 1).ToString() + "}";
            }

            // NOT EXISTS makes the load additive: calling it again, say with a different group,
            // inserts only products and grades that are not already items, so earlier counts stay
            // untouched.
            sqlComGrade = sqlComGrade + sqlFiltro + @" AND NOT EXISTS (SELECT ii.pro_id FROM InventarioItem ii WHERE ii.pro_id = Produto.pro_id AND ii.prg_id = ProdutoGrade.prg_id AND ii.inv_id = " + inventarioId + ")";

            // For ungraded products the check ignores prg_id, so any existing item for the product
            // blocks a second one.
            sqlSemGrade = sqlSemGrade + sqlFiltro + @" AND NOT EXISTS (SELECT ii.pro_id FROM InventarioItem ii WHERE ii.pro_id = Produto.pro_id AND ii.inv_id = " + inventarioId + ")";

            // Ungraded products are inserted first, then graded ones, and both are committed
            // together.
            r.ExecutarSql(sqlSemGrade, listaBase);
            r.ExecutarSql(sqlComGrade, listaBase);

            r.Commit();
            return true;
        }

        /// <summary>
        /// Records one count for a product in an open inventory, creating the item on the first
        /// count and adding to it on later ones. It also logs a count row, which Finalizar later
        /// sums.
        /// </summary>
        public InventarioItem AdicionarItem(int codigoEmpresa, long codigoLocal, long usuarioId, MelbeTro.Domain.DTO.API.InventarioItem item)
        {
            // The three repositories share this single context, so a Commit through any one of
            // them saves changes made through the others.
            MelbeTroContext dbContext = new MelbeTroContext();
            InventarioRepository ri = new InventarioRepository(dbContext);
            InventarioItemRepository rii = new InventarioItemRepository(dbContext);
            InventarioItemContagemRepository riic = new InventarioItemContagemRepository(dbContext);

            var inventario = ri.Buscar(i => i.loc_id == codigoLocal && i.inv_id == item.inv_id);
            if (inventario == null)
                throw new Exception("O inventário informado não foi loalizado na base de dados");

            if (inventario.inv_conclusao != null)
                throw new Exception("Este inventário já se encontra finalizado, desta forma não é possível realizar lançamentos.");


            // Without pro_id, the product and grade are resolved from CodigoProduto according to
            // TipoCodigoProduto.
            if (item.pro_id == null)
            {
                //Fazer a pesquisa baseado no código de barras informado OU no campo eand/sku/refrencia etc...

                RepositoryBase<ProdutoIdDTO> rb1 = new RepositoryBase<ProdutoIdDTO>(dbContext);
                List<object> parametros = new List<object>();

                // The left join yields one row per grade for graded products and one row with a
                // NULL grade otherwise. When the code matches at product level, every grade row
                // qualifies and the first one returned is used.
                string sql2 = string.Format(@"SELECT Produto.pro_id, ProdutoGrade.prg_id FROM Produto LEFT OUTER JOIN ProdutoGrade ON(ProdutoGrade.pro_id = Produto.pro_id) WHERE Produto.emp_id = {0}", codigoEmpresa);
                switch ((TipoCodigoProdutoUtilizar)item.TipoCodigoProduto)
                {
                    case TipoCodigoProdutoUtilizar.GTIN_EAN:
                        parametros.Add(item.CodigoProduto ?? string.Empty);
                        sql2 = sql2 + @" AND (ProdutoGrade.prg_ean = {0} OR Produto.pro_ean = {0})";
                        break;
                    case TipoCodigoProdutoUtilizar.CodigoEtiqueta:
                        parametros.Add(item.CodigoProduto ?? string.Empty);
                        sql2 = sql2 + @" AND (ProdutoGrade.prg_codigoetiqueta = {0} OR Produto.pro_codigoetiqueta = {0})";
                        break;
                    case TipoCodigoProdutoUtilizar.CodigoProduto:
                        // The product code is built from the digits RetornaNumeros returns and
                        // inlined, so parametros stays empty in this case.
                        sql2 = sql2 + @" AND Produto.pro_codigo = " + TextoHelper.RetornaNumeros(item.CodigoProduto) + @"";
                        break;
                    case TipoCodigoProdutoUtilizar.Referencia:
                        parametros.Add(item.CodigoProduto ?? string.Empty);
                        sql2 = sql2 + @" AND Produto.pro_referencia = {0}";
                        break;
                    // An unknown code type adds no condition, so the lookup returns the first
                    // product of the company.
                    default:
                        break;
                }

                // A missing match yields null instead of an exception from First, and the check
                // below turns that into a message.
                ProdutoIdDTO dto = rb1.ComandoSql(sql2, parametros).DefaultIfEmpty(null).FirstOrDefault();
                if (dto == null)
                    throw new Exception("O Produto não foi encontrado no banco de dados");
                
                item.pro_id = dto.pro_id;
                item.prg_id = dto.prg_id;

            }


            // An item is identified by the inventory, product and grade together, so each grade of
            // a product is counted separately.
            var inventarioItem = rii.Buscar(i => i.inv_id == item.inv_id && i.pro_id == item.pro_id.Value && i.prg_id == item.prg_id);
            DateTime dataHora = DateTime.Now;

            if (inventarioItem == null)
            {
                // The stock and cost functions run on a separate new context, with {0} as the
                // product, {1} as the location and {2} as the grade.
                RepositoryBase<ValorTotalDTO> rb = new RepositoryBase<ValorTotalDTO>(new MelbeTroContext());
                List<object> li = new List<object>();
                li.Add(item.pro_id);
                li.Add(codigoLocal);
                li.Add(item.prg_id);

                // .Value assumes F_QtdeEstoque returns a non-null value; a null result throws
                // InvalidOperationException.
                decimal estoqueAnterior = rb.ComandoSql("SELECT F_QtdeEstoque({0}, {1}, {2}) as ValorTotal", li).First().ValorTotal.Value;

                // The first count sets the item: with previous stock 10 and a count of 7,
                // ivi_estoqueatual is 7 and the difference is -3. The five costs are read at this
                // moment.
                inventarioItem = new InventarioItem()
                {
                    inv_id = item.inv_id,
                    pro_id = item.pro_id.Value,
                    prg_id = item.prg_id,
                    ivi_estoqueatual = item.qtde,
                    ivi_dataposicao = dataHora,
                    ivi_estoqueanterior = estoqueAnterior,
                    ivi_diferencaestoque = item.qtde - estoqueAnterior,
                    ivi_customedio = rb.ComandoSql("SELECT F_UltimoCustoProdutoEstoque({0}, {1}, {2}, 1) as ValorTotal", li).First().ValorTotal.Value,
                    ivi_custoultimacompra = rb.ComandoSql("SELECT F_UltimoCustoProdutoEstoque({0}, {1}, {2}, 2) as ValorTotal", li).First().ValorTotal.Value,
                    ivi_custocomicms = rb.ComandoSql("SELECT F_UltimoCustoProdutoEstoque({0}, {1}, {2}, 3) as ValorTotal", li).First().ValorTotal.Value,
                    ivi_custosemicms = rb.ComandoSql("SELECT F_UltimoCustoProdutoEstoque({0}, {1}, {2}, 4) as ValorTotal", li).First().ValorTotal.Value,
                    ivi_valorcustoinformado = rb.ComandoSql("SELECT F_UltimoCustoProdutoEstoque({0}, {1}, {2}, 5) as ValorTotal", li).First().ValorTotal.Value
                };

                rii.Inserir(inventarioItem);
                // The commit saves the new item so that its generated ivi_id is available to the
                // count row built below.
                ri.Commit();
            }
            else
            {
                //Sempre vai somar ou aglutinar
                inventarioItem.ivi_estoqueatual = inventarioItem.ivi_estoqueatual + item.qtde;

                // Later counts add up: 7 already counted plus 5 gives 12, so against previous
                // stock 10 the difference becomes 2. A negative qtde lowers the total.
                inventarioItem.ivi_diferencaestoque = inventarioItem.ivi_estoqueatual - inventarioItem.ivi_estoqueanterior;
                // Items bulk-loaded by CarregarProdutosInventario have no position date until
                // their first count sets one here.
                if (inventarioItem.ivi_dataposicao == null)
                {
                    inventarioItem.ivi_dataposicao = dataHora;
                }


                rii.Editar(inventarioItem);
                ri.Commit();
            }

            // Each call writes its own count row, whether the item is new or already existed.
            InventarioItemContagem l = new InventarioItemContagem();
            l.iic_datahora = dataHora;
            l.iic_quantidade = item.qtde;
            l.ivi_id = inventarioItem.ivi_id;
            l.usu_id = usuarioId;
            riic.Inserir(l);
            riic.Commit();

            return inventarioItem;
        }

        /// <summary>
        /// Adds a quantity to an existing item chosen by ivi_id and logs it as a count, using the
        /// same accumulation as AdicionarItem.
        /// </summary>
        public InventarioItem ModificarItem(long codigoLocal, long usuarioId, MelbeTro.Domain.DTO.API.InventarioItem item)
        {
            MelbeTroContext dbContext = new MelbeTroContext();
            InventarioRepository ri = new InventarioRepository(dbContext);
            InventarioItemRepository rii = new InventarioItemRepository(dbContext);
            InventarioItemContagemRepository riic = new InventarioItemContagemRepository(dbContext);

            var inventario = ri.Buscar(i => i.loc_id == codigoLocal && i.inv_id == item.inv_id);
            if (inventario == null)
                throw new Exception("O inventário informado não foi loalizado na base de dados");

            if (inventario.inv_conclusao != null)
                throw new Exception("Este inventário já se encontra finalizado, desta forma não é possível realizar lançamentos.");

            // item.ivi_id.Value throws InvalidOperationException when the caller sends no ivi_id.
            var inventarioItem = rii.Buscar(i => i.ivi_id == item.ivi_id.Value && i.inv_id == item.inv_id);

            if (inventarioItem == null)
                throw new Exception("O item/produto informado não foi loalizado no inventário. Não será possível realizar a alteração do registro.");

            inventarioItem.ivi_estoqueatual = inventarioItem.ivi_estoqueatual + item.qtde;
            inventarioItem.ivi_diferencaestoque = inventarioItem.ivi_estoqueatual - inventarioItem.ivi_estoqueanterior;

            // No commit happens here; riic.Commit below saves both the item edit and the new count
            // row, because all three repositories share one context.
            rii.Editar(inventarioItem);

            InventarioItemContagem l = new InventarioItemContagem();
            l.iic_datahora = DateTime.Now;
            l.iic_quantidade = item.qtde;
            l.ivi_id = inventarioItem.ivi_id;
            l.usu_id = usuarioId;
            riic.Inserir(l);
            riic.Commit();

            return inventarioItem;
        }

        /// <summary>
        /// Deletes an item and its count rows, but only when the item's inventory belongs to the
        /// location and is still open.
        /// </summary>
        public bool RemoverItem(long codigoLocal, long itemInventarioId)
        {
            MelbeTroContext dbContext = new MelbeTroContext();
            InventarioRepository ri = new InventarioRepository(dbContext);
            InventarioItemRepository rii = new InventarioItemRepository(dbContext);
            InventarioItemContagemRepository riic = new InventarioItemContagemRepository(dbContext);

            // The item is found by id alone; the location check comes through its inventory on the
            // following lines.
            var inventarioItem = rii.Buscar(i => i.ivi_id == itemInventarioId);

            if (inventarioItem == null)
                throw new Exception("O item/produto informado não foi loalizado no inventário. Não será possível realizar a exclusão do registro.");

            var inventario = ri.Buscar(i => i.loc_id == codigoLocal && i.inv_id == inventarioItem.inv_id);
            if (inventario == null)
                throw new Exception("O inventário informado não foi loalizado na base de dados");

            if (inventario.inv_conclusao != null)
                throw new Exception("Este inventário já se encontra finalizado, desta forma não é possível realizar lançamentos.");

            List<object> l = new List<object>();
            l.Add(inventarioItem.ivi_id);

            // The count rows are deleted and committed first, and only then is the item itself
            // deleted and committed.
            riic.ExecutarSql(@"DELETE FROM InventarioItemContagem WHERE ivi_id = {0}", l);
            riic.Commit();
            rii.Deletar(inventarioItem);
            rii.Commit();

            return true;
        }

        /// <summary>
        /// Closes an inventory inside a database transaction. Each item's quantity is set to the
        /// sum of its count rows and written as an Inventario-type ProdutoEstoque movement, and
        /// then inv_conclusao is set. Any failure rolls everything back.
        /// </summary>
        public Inventario Finalizar(long codigoLocal, long inventarioId)
        {
            MelbeTroContext dbContext = new MelbeTroContext();

            try
            {
                // The transaction spans every repository below, because they all use this context.
                dbContext.BeginTransaction();

                InventarioRepository ri = new InventarioRepository(dbContext);
                var inventario = ri.Buscar(i => i.loc_id == codigoLocal && i.inv_id == inventarioId);
                if (inventario == null)
                    throw new Exception("O inventário informado não foi loalizado na base de dados");

                if (inventario.inv_conclusao != null)
                    throw new Exception("Este inventário já se encontra finalizado, desta forma não é possível realizar lançamentos.");

                InventarioItemRepository rii = new InventarioItemRepository(dbContext);
                RepositoryBase<ValorTotalDTO> rii1 = new RepositoryBase<ValorTotalDTO>(dbContext);
                
                ProdutoEstoqueRepository per1 = new ProdutoEstoqueRepository(dbContext);
                // ToList loads all items before the loop, so the edits and inserts made during the
                // loop do not affect the enumeration.
                foreach (InventarioItem i in rii.Consultar(i => i.inv_id == inventarioId).ToList())
                {
                    //Se está no inventário item, vai estar no inventário item contagem, por isso o first ou default não processa null
                    decimal estoque = rii1.ComandoSql("SELECT COALESCE(SUM(iic_quantidade), 0) AS ValorTotal FROM InventarioItemContagem WHERE ivi_id = " + i.ivi_id).First().ValorTotal.Value;

                    // The stored quantity is corrected only when it differs from the summed
                    // counts.
                    if (estoque != i.ivi_estoqueatual)
                    {
                        i.ivi_estoqueatual = estoque;
                        rii.Editar(i);
                    }


                    #region Processar estoque
                    // The movement carries the summed counts and the item's costs. Its date is the
                    // first count time, or the inventory's creation time when the item was never
                    // counted, and the justification quotes the inventory number, description and
                    // start time.
                    ProdutoEstoque pmov = new ProdutoEstoque(codigoLocal, null, i.pro_id, i.prg_id, null, TipoRegistroEstoque.Inventario, estoque, i.ivi_customedio, i.ivi_custoultimacompra, i.ivi_custocomicms, i.ivi_custosemicms, (i.ivi_dataposicao == null ? inventario.inv_datainclusao : (DateTime)i.ivi_dataposicao), "Registro gerado pelo inventário Nº " + inventario.inv_numero + " (" + inventario.inv_descricao + ") iniciado em " + inventario.inv_datainclusao.ToString("dd/MM/yyyy HH:mm:ss"), i.ivi_valorcustoinformado, false);

                    per1.Inserir(pmov);
                    #endregion
                }
                // These commits save to the database inside the open transaction; nothing is final
                // until dbContext.Commit.
                rii.Commit();
                per1.Commit();
                // The conclusion stamp is set only after every item is processed, so a failure
                // partway through leaves the inventory open once the transaction is rolled back.
                inventario.inv_conclusao = DateTime.Now;
                ri.Editar(inventario);
                ri.Commit();

                dbContext.Commit();

                return inventario;
            }
            catch (Exception ex)
            {
                dbContext.Rollback();
                // The original exception becomes the InnerException, so callers see only the
                // generic message unless they read the inner one.
                throw new Exception("Erro ao finalizar o inventario", ex);
            }
        }

        /// <summary>
        /// Returns one ProdutoEstoque row for a product at a location, the newest one that is not
        /// of type ControleEstoque, or null when there is none. The row's quantity is replaced by
        /// the computed stock.
        /// </summary>
        public MelbeTro.Domain.DTO.ListaProdutoEstoqueDTO ListaProdutoCodigoDTO(int codigoEmpresa, long codigoLocal, long codigoProduto, long? produtoCodigoGrade = null)
        {
            #region Oct/2019
            RepositoryBase<MelbeTro.Domain.DTO.ListaProdutoEstoqueDTO> r = new RepositoryBase<MelbeTro.Domain.DTO.ListaProdutoEstoqueDTO>(new MelbeTroContext());

            // pre_qtde comes from F_QtdeEstoque for the product and location with a null grade,
            // not from the row itself. Null costs become 0, possuiGrade follows pro_usagrade, and
            // ump_casasdecimais is NULL when the product has no unit of measure.
            string sql = @"select ProdutoEstoque.pre_id, ProdutoEstoque.pro_id,ProdutoEstoque.prg_id, ProdutoEstoque.pre_dataposicao,  F_QtdeEstoque(" + codigoProduto + ", " + codigoLocal + @", null) as pre_qtde, ProdutoEstoque.pre_tiporegistro, ProdutoEstoque.loc_id, Produto.pro_descricao, ProdutoEstoque.pre_justificativa, 
 coalesce(produto.pro_usagrade,false) as possuiGrade, unidademedida.ump_casasdecimais, 
 coalesce(pre_custoultimacompra,0) as pre_custoultimacompra, coalesce(pre_valorcustomedio,0) as pre_valorcustomedio, coalesce(pre_custocomicms,0) as pre_custocomicms, coalesce(pre_custosemicms,0) as pre_custosemicms 
 from ProdutoEstoque inner join Produto on (Produto.pro_id = ProdutoEstoque.pro_id AND Produto.emp_id = " + codigoEmpresa + ") left join unidademedida on (unidademedida.ump_id = produto.ump_id) where Produto.pro_id = " + codigoProduto + " and loc_id = " + codigoLocal + " and pre_tiporegistro <> " + (int)TipoRegistroEstoque.ControleEstoque + " ";
            sql = sql + @" order by pre_dataposicao desc";

            // Ordering by date descending and taking the first row selects the latest movement.
            return r.ComandoSql(sql).DefaultIfEmpty(null).FirstOrDefault();
            #endregion
        }
    }
}
