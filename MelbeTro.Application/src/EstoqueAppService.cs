/*
 * Reads stock figures for products and locations by running raw SQL, and writes zero initial-stock
 * rows into ProdutoEstoque. Each query method opens its own MelbeTroContext and a RepositoryBase
 * typed to its DTO. It collects positional values in a list whose index is the {n} placeholder in
 * the SQL text, then returns what ComandoSql yields. The two writing methods use the instance's
 * _contexto instead and call Salvar after each insert. Quantities come either from the database
 * function F_QtdeEstoque or from inline sums anchored at the latest record whose pre_tiporegistro
 * is 2 or 3. Reserved amounts come from open orders and from conditional-sale items not returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Enuns;
using MelbeTro.Data.Context;
using MelbeTro.Helpers;

namespace MelbeTro.Application
{
    public partial class EstoqueAppService : IEstoqueAppService
    {
        /// <summary>
        /// Used only by the writing methods; every query method creates a separate context of its
        /// own.
        /// </summary>
        private MelbeTroContext _contexto;

        /// <summary>
        /// With the default null the service builds its own context; otherwise inserts and saves go
        /// through the caller's context.
        /// </summary>
        public EstoqueAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto ?? new MelbeTroContext();
        }

        /// <summary>
        /// Builds a CTE named estoque with one row per product and company location, optionally
        /// filtered, ordered and paged, and returns the query from ComandoSql. Placeholders map to
        /// list positions: {0} empresa, {1} local, {2} tipoLista, {3} produtoId, {4} EAN, {5}
        /// filtro pattern, {6} marca, {7} grupo, {8} subgrupo.
        /// </summary>
        public IQueryable<ListaProdutoEstoqueDTO> ListarEstoques(int codigoEmpresa, long codigoLocal, int tipoLista, long? produtoId = null, long? marcaCodigo = null, long? grupoCodigo = null, long? subGrupoCodigo = null, string produtoCodigoEan = null, string filtro = null, int? pagina = null, int? nroRegistros = null, string ordem = null, long? tpEstoque = null)
        {
            // All nine values are added before any clause is chosen, so each placeholder index
            // stays fixed whichever clauses end up in the text.
            var parameters = new List<object>();

            parameters.Add(codigoEmpresa);
            parameters.Add(codigoLocal);
            parameters.Add(tipoLista);
            parameters.Add(produtoId);
            parameters.Add(produtoCodigoEan);
            // A filtro of "abc" becomes "%abc%" for ilike; the {5} placeholder is only written
            // into the SQL when filtro is non-empty.
            parameters.Add(("%" + filtro + "%"));
            parameters.Add(marcaCodigo);
            parameters.Add(grupoCodigo);
            parameters.Add(subGrupoCodigo);

            DateTime dateMinVal = new DateTime(1900, 01, 01);
            dateMinVal.ToString("yyyy-MM-dd HH:mm:ss");

            // This context is separate from _contexto and lives only as long as the returned query
            // needs it.
            var context = new MelbeTroContext(); 
            RepositoryBase<ListaProdutoEstoqueDTO> sqlProdEstoque = new RepositoryBase<ListaProdutoEstoqueDTO>(context);

            // Local joins on the company alone, so without a location clause every location of the
            // company appears for each product. pre_qtde is F_QtdeEstoque with a null grade.
            // pre_qtdePedido sums items of active orders whose status is active, not concluded and
            // not cancelled. pre_qtdeCondicional sums unreturned items of conditional sales with
            // situacao 0 or 1. The two price columns are the min and max lpi_valorvenda over
            // active principal price lists.
            var sql = @"with estoque as (
                       select distinct empresa.emp_id, local.loc_id,local.loc_codigo, local.loc_descricao, Produto.pro_id,Produto.pro_codigo, Produto.pro_descricao, Produto.pro_ean,
                       marca.mar_id, marca.mar_nome,  Grupo.gru_id, Grupo.gru_nome, Subgrupo.sgp_id, Subgrupo.sgp_nome,
                       F_QtdeEstoque(Produto.pro_id, local.loc_id, null)  as pre_qtde,
                       (select pos.pre_dataposicao from ProdutoEstoque as pos
                       where pos.pre_tiporegistro in (2,3) and pos.pro_id = Produto.pro_id and pos.loc_id = local.loc_id
                       order by pos.pre_dataposicao desc limit 1) as pre_dataposicao,
                       (select coalesce(sum(pedidoitem.pdi_quantidade), 0) from Pedido
                       inner join PedidoItem on (Pedido.loc_id = local.loc_id and Pedido.ped_id = pedidoItem.ped_id  and pedidoitem.pro_id = Produto.pro_id)
                       inner join statusPedido on(statuspedido.emp_id = empresa.emp_id and Pedido.stp_id = statusPedido.stp_id and statusPedido.stp_ativo = true and statusPedido.stp_pedidoconcluido = false and statusPedido.stp_pedidocancelado = false)
                       where pedido.ped_ativo = true and Pedido.loc_id = local.loc_id) as pre_qtdePedido,
                       (select coalesce(sum(vendacondicionalitem.vci_quantidade), 0) from vendacondicional
                       inner join vendacondicionalitem on (vendacondicional.vnc_id = vendacondicionalitem.vnc_id and vendacondicionalitem.pro_id = Produto.pro_id and vendacondicionalitem.vci_devolvido = 0)
                       where vendacondicional.loc_id = local.loc_id and vendacondicional.vnc_situacao in(0,1)) as pre_qtdeCondicional,
                       coalesce(Produto.pro_usagrade,false)  as possuiGrade,
                       (select min(lpi_valorvenda) from ListaPrecoItem inner join Produto as proMin on (ListaPrecoItem.pro_id = proMin.pro_id)
                       inner join ListaPreco ON(ListaPreco.emp_id = proMin.emp_id and ListaPreco.ltp_id = ListaPrecoItem.ltp_id AND ListaPreco.ltp_principal = true and ListaPreco.ltp_ativa = true)
                       WHERE proMin.pro_id = Produto.pro_id) as PrecoVendaMinimo,
                       (select max(lpi_valorvenda) from ListaPrecoItem inner join Produto as proMax on (ListaPrecoItem.pro_id = proMax.pro_id)
                       inner join ListaPreco ON(ListaPreco.emp_id = proMax.emp_id and ListaPreco.ltp_id = ListaPrecoItem.ltp_id AND ListaPreco.ltp_principal = true and ListaPreco.ltp_ativa = true)
                       WHERE proMax.pro_id = produto.pro_id) as PrecoVendaMaximo1
                       from Produto
                       left join Marca on (produto.mar_id = marca.mar_id)
                       left join Grupo on (produto.gru_id = Grupo.gru_id)
                       left join Subgrupo on (produto.sgp_id = Subgrupo.sgp_id)
                       inner join Empresa on (empresa.emp_id = Produto.emp_id)
                       inner join local on (local.emp_id = empresa.emp_id)
                       where Produto.emp_id = {0}";

            //se for somente para listar o estoque do local, dispara segunda parte do SQL
            if (tipoLista == 1)
            {
                // Types 1 and 3 keep only the given location. Type 2 keeps every other location.
                // Type 4 matches the EAN within the location. Type 5 spans all locations. Type 6
                // matches an EAN on the product or a grade. Any other value adds no clause here.
                sql += " and local.loc_id = {1}";
            }

            else if (tipoLista == 2)
            {
                if (produtoId != null)
                {
                    // The given location is excluded, which lists a product's stock in the
                    // company's other locations.
                    sql += " and local.loc_id <> {1} and Produto.pro_id = {3}";
                }
                else
                {
                    sql += " and local.loc_id <> {1}";
                }
            }
            else if (tipoLista == 3)
            {
                if (produtoId != null)
                {
                    sql += " and local.loc_id = {1} and Produto.pro_id = {3} ";
                }
                else
                {
                    sql += " and local.loc_id = {1}";
                }
            }
            else if (tipoLista == 4)
            {
                sql += " and local.loc_id = {1} and Produto.pro_ean = {4}";
            }
            else if (tipoLista == 5)
            {
                if (produtoId != null)
                {
                    // Without produtoId, type 5 adds nothing, so every product of the company is
                    // listed for every location.
                    sql += " and Produto.pro_id = {3} ";
                }

            }
            else if (tipoLista == 6)
            {
                // A product matches if its own EAN equals {4} or if any of its produtograde rows
                // has that prg_ean, in any location.
                sql += " and (Produto.pro_ean = {4} or exists (select 1 from produtograde prg where Produto.pro_id = prg.pro_id and prg.prg_ean = {4})) ";
            }

            if (!string.IsNullOrEmpty(filtro))
            {
                // The match is case-insensitive on description, EAN, reference and label code. The
                // value from TextoHelper.RetornaNumeros is converted with Convert.ToInt64 and
                // inlined as a literal compared with pro_codigo; text Convert.ToInt64 cannot parse
                // raises FormatException before any query runs.
                sql += " and (Produto.pro_descricao ilike {5} or Produto.pro_ean ilike {5} or Produto.pro_referencia ilike {5} or Produto.pro_codigoetiqueta ilike {5} or Produto.pro_codigo = " + Convert.ToInt64(TextoHelper.RetornaNumeros(filtro)) + " )";
            }
            

            if (marcaCodigo != null)
            {
                parameters.Add(marcaCodigo);
                // {6} refers to marcaCodigo at index 6 of the list built above; {7} and {8} below
                // follow the same positions.
                sql += " and marca.mar_id = {6}";
            }

            if (grupoCodigo != null)
            {
                parameters.Add(grupoCodigo);
                sql += " and Grupo.gru_id = {7}";
            }

            if (subGrupoCodigo != null)
            {
                parameters.Add(subGrupoCodigo);
                sql += " and Subgrupo.sgp_id = {8}";
            }

            // Closes the CTE. Every plain column is grouped, while the scalar subqueries are
            // evaluated per grouped row.
            sql += @" group by empresa.emp_id, local.loc_id, local.loc_codigo, Local.loc_descricao, Produto.pro_id, Produto.pro_codigo, Produto.pro_descricao, Produto.pro_ean, marca.mar_id, marca.mar_nome,
                        Grupo.gru_id, Grupo.gru_nome, Subgrupo.sgp_id, Subgrupo.sgp_nome, Produto.pro_usagrade)";

            // Selecting from the CTE lets the outer WHERE and ORDER BY use computed columns such
            // as pre_qtde by name.
            sql += @" select * 
                    from estoque
                ";

            if (tpEstoque != null && tpEstoque > 0)
            {
                // A null or non-positive tpEstoque skips this block, and values above 3 fall to
                // default, so no row filter is added in either case.
                switch (tpEstoque)
                {
                    case 1: // Somente Positivo
                        sql += " where estoque.pre_qtde > 0";
                        break;
                    case 2: // Somente Negativo
                        sql += " where estoque.pre_qtde < 0";
                        break;
                    case 3: // Somente diferente de zero
                        sql += " where estoque.pre_qtde != 0";
                        break;
                    default:
                        break;
                }

            }

            // The first character of ordem is the direction and the rest is the column name, which
            // must be letters, digits, underscore or dot. "-pre_qtde" gives ORDER BY pre_qtde
            // DESC, and any other first character gives ASC. A one-character ordem leaves an empty
            // remainder that fails the pattern, so no ordering is added.
            if (!string.IsNullOrEmpty(ordem) && Regex.IsMatch(ordem.Substring(1), @"^[A-Za-z0-9_.]+$"))
            {
                sql += " ORDER BY " + (ordem.Substring(1, ordem.Length - 1)) + " " + (ordem[0] == '-' ? "DESC" : "ASC");

                if (pagina != null && nroRegistros != null)
                {
                    // Pages count from 1: pagina 3 with nroRegistros 20 gives OFFSET 40 ROWS FETCH
                    // NEXT 20 ROWS ONLY. Paging is added only when an ordering was accepted.
                    sql += " OFFSET " + ((pagina - 1) * nroRegistros) + " ROWS FETCH NEXT " + nroRegistros + " ROWS ONLY";
                }

            }
            return sqlProdEstoque.ComandoSql(sql, parameters);
        }

        /// <summary>
        /// Returns one row per warehouse (ArmazemEstoque) of the given location for one product.
        /// {1} is used both for the warehouse's location and for the listed location.
        /// </summary>
        public IEnumerable<ListaProdutoEstoqueDTO> ListarEstoqueArmazem(int codigoEmpresa, long codigoLocal, long produtoCodigo)
        {
            var parameters = new List<object>();

            parameters.Add(codigoEmpresa);
            parameters.Add(codigoLocal);
            parameters.Add(produtoCodigo);

            var context = new MelbeTroContext();
            RepositoryBase<ListaProdutoEstoqueDTO> sqlProdEstoque = new RepositoryBase<ListaProdutoEstoqueDTO>(context);

            // pre_qtde is computed per warehouse from the latest type 2 or 3 record, or from
            // 1900-01-01 when there is none. It adds type 0 quantities dated at or after that
            // point, subtracts type 1 quantities, and adds the latest record's own quantity, or 0.
            // Example: an inventory of 10, then entries of 5 and exits of 3, gives 12. Warehouse
            // filtering in WHERE drops rows where the left join found no warehouse. The order and
            // conditional sums are per location, not per warehouse.
            var sql = @" select local.loc_id, local.loc_descricao, Produto.pro_id,Produto.pro_codigo, Produto.pro_descricao, Produto.pro_ean, marca.mar_id, 
                             marca.mar_nome, armazemestoque.aes_id, armazemestoque.aes_descricao,
                             (select((select coalesce(sum(totE.pre_qtde), 0) 
                             from produtoestoque as totE 
                             where totE.loc_id = local.loc_id and totE.pro_id = Produto.pro_id and totE.aes_id = armazemestoque.aes_id 
                             and totE.pre_tiporegistro = 0 and totE.pre_dataposicao >= case when(select pos.pre_dataposicao 
                             from ProdutoEstoque as pos 
                             where pos.pre_tiporegistro in (2, 3) and pos.loc_id = local.loc_id and pos.pro_id = Produto.pro_id 
                             and pos.aes_id = armazemestoque.aes_id 
                             order by pos.pre_dataposicao desc, pos.aes_id limit 1) is null then  '1900-01-01 00:00:00' 
                             else (select pos.pre_dataposicao 
                             from ProdutoEstoque as pos 
                             where pos.pre_tiporegistro in (2, 3) and pos.loc_id = local.loc_id and pos.pro_id = Produto.pro_id 
                             and pos.aes_id = armazemestoque.aes_id order by pos.pre_dataposicao desc, pos.aes_id limit 1) end) 
                             - 
                             (select coalesce(sum(totS.pre_qtde), 0) 
                             from produtoestoque as totS 
                             where totS.loc_id = local.loc_id   and totS.pro_id = Produto.pro_id and totS.aes_id = armazemestoque.aes_id 
                             and totS.pre_tiporegistro = 1 and totS.pre_dataposicao >= case when(select pos.pre_dataposicao 
                             from ProdutoEstoque as pos 
                             where pos.pre_tiporegistro in (2, 3) and pos.loc_id = local.loc_id and pos.pro_id = Produto.pro_id 
                             and pos.aes_id = armazemestoque.aes_id order by pos.pre_dataposicao desc limit 1) is null then '1900-01-01 00:00:00' else 
                             (select pos.pre_dataposicao 
                             from ProdutoEstoque as pos 
                             where pos.pre_tiporegistro in (2,3) and pos.loc_id = local.loc_id  and pos.pro_id = Produto.pro_id and 
                             pos.aes_id = armazemestoque.aes_id order by pos.pre_dataposicao desc limit 1) end)) 
                             + 
                             (select coalesce((select coalesce(totI.pre_qtde, 0) 
                             from produtoestoque as totI 
                             where totI.loc_id = local.loc_id and totI.pro_id = Produto.pro_id and totI.aes_id = armazemestoque.aes_id 
                             and totI.pre_tiporegistro in (2, 3) order by totI.pre_dataposicao desc limit 1),0))) as pre_qtde, 
                             (select pos.pre_dataposicao 
                             from ProdutoEstoque as pos 
                             where pos.pre_tiporegistro in (2,3) and pos.loc_id = local.loc_id and pos.pro_id = Produto.pro_id 
                             and pos.aes_id = armazemestoque.aes_id order by pos.pre_dataposicao desc, pos.aes_id limit 1) as pre_dataposicao, 
                             (select coalesce(sum(pedidoitem.pdi_quantidade), 0) 
                             from Pedido 
                             inner join PedidoItem on (Pedido.loc_id = local.loc_id and Pedido.ped_id = pedidoItem.ped_id and pedidoitem.pro_id = Produto.pro_id) 
                             inner join statusPedido on(statuspedido.emp_id = empresa.emp_id and Pedido.stp_id = statusPedido.stp_id and statusPedido.stp_ativo = true 
                             and statusPedido.stp_pedidoconcluido = false and statusPedido.stp_pedidocancelado = false) 
                             where pedido.ped_ativo = true  and Pedido.loc_id = local.loc_id)  as pre_qtdePedido, 
                             (select coalesce(sum(vendacondicionalitem.vci_quantidade), 0) 
                             from vendacondicional 
                             inner join vendacondicionalitem on (vendacondicional.vnc_id = vendacondicionalitem.vnc_id and 
                             vendacondicionalitem.pro_id = Produto.pro_id and vendacondicionalitem.vci_devolvido = 0) 
                             where vendacondicional.loc_id = local.loc_id and vendacondicional.vnc_situacao in (0, 1)) 
                             as pre_qtdeCondicional 
                             from Produto 
                             left join ProdutoEstoque on (produto.pro_id = produtoestoque.pro_id) 
                             left join Marca on (produto.mar_id = marca.mar_id) 
                             inner join Empresa on (empresa.emp_id = Produto.emp_id) 
                             inner join local on (local.emp_id = empresa.emp_id) 
                             left join ArmazemEstoque on (produtoestoque.aes_id = armazemestoque.aes_id) 
                             where Produto.emp_id = {0} 
                             and armazemestoque.loc_id = {1} and local.loc_id = {1}
                             and Produto.pro_id = {2}
                             group by local.loc_id, Local.loc_descricao, Produto.pro_id,Produto.pro_codigo, Produto.pro_descricao, Produto.pro_ean, marca.mar_id, 
                             marca.mar_nome, armazemestoque.aes_id, armazemestoque.aes_descricao ";

            return sqlProdEstoque.ComandoSql(sql, parameters);
        }

        /// <summary>
        /// Finds the product's latest inventory or initial-stock record with LINQ, then queries
        /// from that record's date on.
        /// </summary>
        public IEnumerable<QuantidadeEstoqueDTO> ConsultarEstoque(int codigoEmpresa, long codigoLocal, long codigoProduto)
        {
            RepositoryBase<ProdutoEstoque> prodEstoqueRep = new RepositoryBase<ProdutoEstoque>(new MelbeTroContext());

            // All matching rows are loaded and sorted newest first; only the first one is read.
            var estoqueLocal = prodEstoqueRep.Consultar(i => i.loc_id == codigoLocal && i.pro_id == codigoProduto
                && (i.pre_tiporegistro == (int)TipoRegistroEstoque.Inventario || i.pre_tiporegistro == (int)TipoRegistroEstoque.EstoqueInicial))
                .OrderByDescending(i => i.pre_dataposicao)
                .ToList();

            // With no such record, 1900-01-01 is the start, so every stock row of the product in
            // the location qualifies.
            var sqlDataPosicao = estoqueLocal.Count > 0 ? estoqueLocal[0].pre_dataposicao : new DateTime(1900, 01, 01, 00, 00, 00);

            var parameters = new List<object>();

            parameters.Add(codigoEmpresa);
            parameters.Add(codigoLocal);
            parameters.Add(codigoProduto);
            // sqlDataPosicao is {3}: rows from it on; the stock of every grade is F_QtdeEstoque's.
            parameters.Add(sqlDataPosicao);

            var context = new MelbeTroContext();
            RepositoryBase<QuantidadeEstoqueDTO> sqlConsulta = new RepositoryBase<QuantidadeEstoqueDTO>(context);

          
            // Every selected value is fixed per call and DISTINCT is applied, so the result has at
            // most one row. It is empty when the location holds no ProdutoEstoque row for the
            // product dated on or after {3}. codigoEmpresa is used only to match order statuses.
            var sql = @" select distinct produtoestoque.loc_id, produtoestoque.pro_id,
                          f_qtdeestoque({2}, {1}, null) as pro_quantidadereal, 
                
                          (select coalesce(sum(pedidoitem.pdi_quantidade),0) from Pedido 
                          inner join PedidoItem on (Pedido.loc_id = {1} and Pedido.ped_id = pedidoItem.ped_id and pedidoitem.pro_id = {2}) 
                          inner join statusPedido on(statuspedido.emp_id = {0} and Pedido.stp_id = statusPedido.stp_id and statusPedido.stp_ativo = true 
                          and statusPedido.stp_pedidoconcluido = false and statusPedido.stp_pedidocancelado = false) 
                          where pedido.ped_ativo = true and Pedido.loc_id = {1})  as pro_quantidadePedido, 

                          (select coalesce(sum(vendacondicionalitem.vci_quantidade),0) from vendacondicional 
                          inner join vendacondicionalitem on (vendacondicional.vnc_id = vendacondicionalitem.vnc_id and vendacondicionalitem.pro_id = {2} 
                          and vendacondicionalitem.vci_devolvido = 0) 
                          where vendacondicional.loc_id = {1} and vendacondicional.vnc_situacao in (0, 1)) as pro_quantidadeCondicional 

                          from produtoestoque where produtoestoque.loc_id = {1} and produtoestoque.pro_id = {2} 
                          and produtoestoque.pre_dataposicao >= {3} ";

            return sqlConsulta.ComandoSql(sql, parameters);
        }


        /// <summary>
        /// Returns F_QtdeEstoque for one product and location, with arguments in the order product,
        /// location, grade; without a grade, null is passed.
        /// </summary>
        public ValorTotalDTO BuscaEstoqueProduto(long codigoLocal, long codigoProduto, long? codigoGrade = null)
        {
            var context = new MelbeTroContext();
            RepositoryBase<ValorTotalDTO> sqlQuantidadeProduto = new RepositoryBase<ValorTotalDTO>(context);

            string strSql = "";
            if (codigoGrade.HasValue)
            {
                // The long values are written straight into the SQL text, so ComandoSql is called
                // without a parameter list.
                strSql = string.Format("select F_QtdeEstoque({0},{1},{2}) as ValorTotal", codigoProduto, codigoLocal, codigoGrade);
            }
            else
            {
                strSql = string.Format("select F_QtdeEstoque({0},{1}, null) as ValorTotal", codigoProduto, codigoLocal);
            }

            // ValorTotalDTO is a reference type, so an empty result yields null rather than a
            // zeroed DTO.
            return sqlQuantidadeProduto.ComandoSql(strSql).DefaultIfEmpty().FirstOrDefault();
        }

        /// <summary>
        /// For each location of codigoLocal's company that is not a distribution centre, inserts a
        /// zero initial-stock row for the product and optional grade where none exists. codigoLocal
        /// must exist, since local.emp_id is read without a null check.
        /// </summary>
        private void VerificaRegistroEstoqueInicial(long codigoLocal, long codigoProduto, long? codigoProdutoGrade)
        {
            ProdutoEstoqueRepository proRep = new ProdutoEstoqueRepository(_contexto);
            LocalRepository locRep = new LocalRepository(_contexto);
            var local = locRep.BuscarPorId(codigoLocal);

            // The given location is itself processed only when it is not a distribution centre.
            var locais = locRep.Consultar(l => l.emp_id == local.emp_id && l.loc_centrodistribuicao == false).ToList();

            foreach (var loc in locais)
            {
                // Without a grade no prg_id clause is added, so an initial row for any grade of
                // the product counts as already present.
                var sql = string.Format("select * from ProdutoEstoque where loc_id = {0} and pro_id = {1}", loc.loc_id, codigoProduto);
                if (codigoProdutoGrade != null)
                {
                    sql += string.Format(" and prg_id = {0}", codigoProdutoGrade.Value);
                }
                sql += " and pre_tiporegistro = " + Convert.ToInt32(TipoRegistroEstoque.EstoqueInicial);

                // Only a count of zero leads to an insert, which is saved at once before the next
                // location is checked.
                if (proRep.ComandoSql(sql).Count() == 0)
                {
                    var dtPosicao = new DateTime(1900, 01, 01, 00, 00, 00);

                    // All five decimal values are zero, and the 1900-01-01 date places this row
                    // before any real movement, making it the earliest anchor for the date-based
                    // stock sums.
                    var prodEstoque = new ProdutoEstoque(loc.loc_id, null, codigoProduto, codigoProdutoGrade, null, TipoRegistroEstoque.EstoqueInicial, Decimal.Zero, Decimal.Zero, Decimal.Zero, Decimal.Zero, Decimal.Zero, dtPosicao, "Registro de Estoque Inicial do Produto", null, false);
                    proRep.Inserir(prodEstoque);
                    proRep.Salvar();
                }
            }
        }

        /// <summary>
        /// An unknown codigoLocal does nothing. Otherwise, for every product of the location's
        /// company, inserts a zero product-level initial-stock row, plus one per grade for products
        /// that use grade. Unlike VerificaRegistroEstoqueInicial, it does not check for existing
        /// rows first, so each call adds a full set.
        /// </summary>
        public void GerarRegistroEstoqueInicial(long codigoLocal)
        {
            LocalRepository locRep = new LocalRepository(_contexto);
            var local = locRep.BuscarPorId(codigoLocal);

            if (local != null)
            {
                ProdutoRepository proRep = new ProdutoRepository(_contexto);
                ProdutoGradeRepository proGrRep = new ProdutoGradeRepository(_contexto);
                ProdutoEstoqueRepository proEstRep = new ProdutoEstoqueRepository(_contexto);

                var produtos = proRep.Consultar(p => p.emp_id == local.emp_id).ToList();
                DateTime dtPosicao = new DateTime(1900, 01, 01, 00, 00, 00);

                foreach (var pro in produtos)
                {
                    //Gera registro de estoque inicial, zerando o estoque do produto
                    var prodEstoque = new ProdutoEstoque(codigoLocal, null, pro.pro_id, null, null, TipoRegistroEstoque.EstoqueInicial, decimal.Zero, decimal.Zero, decimal.Zero, decimal.Zero, decimal.Zero, dtPosicao, "Registro de Estoque Inicial do Produto", null, false);
                    proEstRep.Inserir(prodEstoque);
                    // Salvar runs after every insert rather than once at the end, so rows saved
                    // before a failure are not undone here.
                    proEstRep.Salvar();

                    if (pro.pro_usagrade)
                    {
                        // The grade list is materialised with ToList before any insert through the
                        // same context.
                        foreach (var proGr in proGrRep.Consultar(p => p.pro_id == pro.pro_id).ToList())
                        {
                            var prodEstoqueGr = new ProdutoEstoque(codigoLocal, null, pro.pro_id, proGr.prg_id, null, TipoRegistroEstoque.EstoqueInicial, decimal.Zero, decimal.Zero, decimal.Zero, decimal.Zero, decimal.Zero, dtPosicao, "Registro de Estoque Inicial do Produto", null, false);
                            proEstRep.Inserir(prodEstoqueGr);
                            proEstRep.Salvar();
                        }
                    }
                }
            }
        }
    }
}
