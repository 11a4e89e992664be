/*
 * Builds raw SQL for product listings and reads product images from MongoDB.
 * ListaProdutoComGradeFiltro and ListarTodas share a pattern: slot {0} is the company, a non-empty
 * filtro adds {1} as a contains pattern and {2} as the raw text, and the number parsed from
 * filtro's digits is written straight into the SQL. Both methods route the ordering column through
 * ValidaColunaOrdem before it is appended. Paging is added as OFFSET/FETCH from a one-based page
 * number. The listing methods build their repositories on a new MelbeTroContext rather than on
 * _contexto.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Linq;
using System.Text.RegularExpressions;

namespace MelbeTro.Application
{
    public partial class ProdutoAppService : EntidadeDownloadAppService, IProdutoAppService
    {
        private MelbeTroContext _contexto;


        public ProdutoAppService(MelbeTroContext contexto = null)
        {
            // When no context is passed, a new one is created, so _contexto is never null after
            // construction.
            _contexto = contexto ?? new MelbeTroContext();
        }

        /// <summary>
        /// Picks one image of a product. With neither grade nor sequence it uses the image flagged
        /// principal; otherwise it filters by whichever of the two is given. DefaultIfEmpty(null)
        /// followed by FirstOrDefault yields null when nothing matches.
        /// </summary>
        public ProdutoImagem RetornaImagem(long idProduto, long? idGrade = null, int? sequencia = null)
        {
            var imagensRepository = new MongoDbRepository<ProdutoImagem>();
            if (idGrade == null && sequencia == null)
            {
                return imagensRepository.BuscarPor(i => i.pro_id == idProduto && i.principal == true).DefaultIfEmpty(null).FirstOrDefault();
            }
            else
            {
                var imagens = imagensRepository.BuscarPor(i => i.pro_id == idProduto);
                if (idGrade != null && sequencia != null)
                {
                    // Both given: the image must match both grade and sequence.
                    return imagens.Where(l => l.prg_id == idGrade && l.sequencia == sequencia).DefaultIfEmpty(null).FirstOrDefault();
                }
                else if (idGrade != null)
                {
                    // Grade only: the first image of that grade, whatever its sequence.
                    return imagens.Where(l => l.prg_id == idGrade).DefaultIfEmpty(null).FirstOrDefault();
                }
                else
                {
                    // Sequence only: images of every grade of the product are candidates,
                    // including images with no grade.
                    return imagens.Where(l => l.sequencia == sequencia).DefaultIfEmpty(null).FirstOrDefault();
                }
            }

        }
        /// <summary>
        /// Returns one row per grade of a product, or one row for a product with no grades. The
        /// grade join has no prg_ativa test, so inactive grades appear too. The WHERE keeps only
        /// products whose pro_usagrade flag agrees with the data: the flag is false with no grade
        /// rows, or true with at least one. ordem is required and read as a direction character
        /// followed by a column.
        /// </summary>
        public IQueryable<ProdutoComGradeDTO> ListaProdutoComGradeFiltro(int codigoEmpresa, int pagina, int nroRegistros, string ordem, string filtro = null)
        {
            var parms = new List<Object> {
            codigoEmpresa
        };

            var repositorio = new RepositoryBase<ProdutoComGradeDTO>(new MelbeTroContext());

            // The grade column joins the grade's modality descriptions with spaces. It becomes an
            // empty string when the grade has none or the product has no grade.
            var sql = @"select Produto.pro_id, Produto.pro_codigo, Produto.pro_ean, Produto.pro_codigoetiqueta, Produto.pro_descricao, Produto.pro_referencia, ncm.ncm_codigo, 
                            coalesce((select STRING_AGG(ModalidadeGrade.mgp_descricao, ' ') from produto_modalidadegrade
                            inner join ModalidadeGrade on (ModalidadeGrade.mgp_id = produto_modalidadegrade.mgp_id)    
                            where (produto_modalidadegrade.prg_id = Produtograde.prg_id)), '') as grade,
                            ProdutoGrade.prg_id 
                        from Produto
                        left join ProdutoGrade on(Produto.pro_id = ProdutoGrade.pro_id)
                        LEFT JOIN ncm ON(produto.ncm_id = ncm.ncm_id)
                        where Produto.emp_id = {0} AND ((Produto.pro_usagrade = false AND NOT EXISTS(SELECT ProdutoGrade.pro_id FROM ProdutoGrade WHERE ProdutoGrade.pro_id = Produto.pro_id)) OR (Produto.pro_usagrade = true AND EXISTS(SELECT ProdutoGrade.pro_id FROM ProdutoGrade WHERE ProdutoGrade.pro_id = Produto.pro_id)))";

            if (!string.IsNullOrEmpty(filtro))
            {
                // {1} is matched with ilike, so case is ignored. {2} must equal the raw text
                // exactly.
                parms.Add("%" + filtro + "%");
                parms.Add(filtro);

                // pro_codigo is compared with the number Convert.ToInt64 parses from what
                // RetornaNumeros returns for filtro. That number is put into the SQL text rather
                // than passed as a parameter.
                sql += " AND (produto.pro_descricao ilike {1} OR produto.pro_modelo ilike {1} OR produto.pro_codigo = " + Convert.ToInt64(filtro.RetornaNumeros()).ToString() + " OR ncm.ncm_codigo = {2} OR produto.pro_ean = {2} OR produto.pro_codigoetiqueta = {2} " +
                "OR produto.pro_referencia = {2} OR produtograde.prg_ean = {2} OR produtograde.prg_codigoetiqueta = {2})";

            }

            // A leading '+' gives ASC and any other character gives DESC. For example,
            // "+pro_descricao" gives "ORDER BY pro_descricao ASC" and "-pro_codigo" gives "ORDER
            // BY pro_codigo DESC". A null or empty ordem throws here.
            sql += " ORDER BY " + ValidaColunaOrdem(ordem.Substring(1, ordem.Length - 1)) + " " + (ordem[0] == '+' ? "ASC" : "DESC");

            // pagina is one-based: page 3 with 20 rows gives "OFFSET 40 ROWS FETCH NEXT 20 ROWS
            // ONLY".
            sql += " OFFSET " + ((pagina - 1) * nroRegistros).ToString() + " ROWS FETCH NEXT " + nroRegistros.ToString() + " ROWS ONLY";


            return repositorio.ComandoSql(sql, parms);
        }

        /// <summary>
        /// Lists products with the lowest and highest sale price from the company's active main
        /// price lists, then narrows the rows with optional filters. Ordering and paging apply only
        /// when ordem is given.
        /// </summary>
        public IQueryable<ProdutoDTO> ListarTodas(int codigoEmpresa, string filtro = null, string filtroAdicional = null, long? marca = null, long? grupo = null, long? subgrupo = null, decimal? precoMinimo = null, decimal? precoMaximo = null, int? produtoAtivo = null, string ordem = null, int? pagina = null, int? nroRegistros = null, bool gestorWeb = false)
        {
            var parms = new List<Object> {
            codigoEmpresa
        };

            var repositorio = new RepositoryBase<ProdutoDTO>(new MelbeTroContext());

            // The first CTE covers products without grades and takes every price item. The second
            // covers products with grades and takes only items that carry a grade. The CASE in the
            // select picks the one matching pro_usagrade. A null lpi_valorvenda counts as 0. A
            // product with no price item gets null prices.
            var sql = @"with cte_produtopreco as (                                
                                select p.pro_id, min(coalesce(lpi_valorvenda,0)) as PrecoVendaMinimo, max(coalesce(lpi_valorvenda,0)) as PrecoVendaMaximo
                                from ListaPrecoItem as l 
                                inner join Produto as p on (l.pro_id = p.pro_id)
                                inner join ListaPreco as lp ON(lp.emp_id = p.emp_id and lp.ltp_id = l.ltp_id AND lp.ltp_principal = true and lp.ltp_ativa = true)
                                WHERE p.emp_id = {0} and p.pro_usagrade = false
                                group by p.pro_id)
                                , cte_produtoprecograde as (                                
                                select p.pro_id, min(coalesce(lpi_valorvenda,0)) as PrecoVendaMinimo, max(coalesce(lpi_valorvenda,0)) as PrecoVendaMaximo
                                from ListaPrecoItem as l 
                                inner join Produto as p on (l.pro_id = p.pro_id)
                                inner join ListaPreco as lp ON(lp.emp_id = p.emp_id and lp.ltp_id = l.ltp_id AND lp.ltp_principal = true and lp.ltp_ativa = true)
                                WHERE p.emp_id = {0} and p.pro_usagrade = true and l.prg_id is not null
                                group by p.pro_id)                              
                                          SELECT DISTINCT produto.pro_id, produto.pro_descricao, produto.pro_datainclusao, subgrupo.sgp_id, subgrupo.sgp_nome, grupo.gru_id, grupo.gru_nome, marca.mar_id, marca.mar_nome, tributacaopiscofins.pis_id,
                                                                tributacaopiscofins.pis_descricao, ncm.ncm_id, ncm.ncm_descricao, ncm.ncm_codigo, ncm.cip_saida, tipoprodutosped.tpi_id, tipoprodutosped.tpi_descricao,
                                                                unidademedida.ump_id, unidademedida.ump_descricao, unidademedida.ump_casasdecimais, servicolc116.csv_id, servicolc116.csv_descricao,
                                                                cstorigemmercadoria.orm_id, cstorigemmercadoria.orm_descricao, naturezareceitaefd.nat_id, naturezareceitaefd.nat_descricao, produto.pro_codigo, produto.pro_ean, produto.pro_codigoetiqueta,
                                                                produto.pro_referencia, produto.pro_modelo, produto.pro_produto, produto.pro_servico, produto.pro_materiaprima, produto.pro_usabalanca, produto.pro_ativo,
                                                                produto.pro_kitcomposicao, produto.pro_observacao, produto.pro_fci, produto.cen_id
                                                                , case when Produto.pro_usagrade = true then pg.PrecoVendaMinimo else pp.PrecoVendaMinimo end as PrecoVendaMinimo
								                                , case when Produto.pro_usagrade = true then pg.PrecoVendaMaximo else pp.PrecoVendaMaximo end as PrecoVendaMaximo
                                                                FROM produto
                                                                left join cte_produtopreco as pp on (pp.pro_id = produto.pro_id)
								                                left join cte_produtoprecograde as pg on (pg.pro_id = produto.pro_id)
                                                                LEFT JOIN subgrupo ON(produto.sgp_id = subgrupo.sgp_id)
                                                                LEFT JOIN marca ON (produto.mar_id = marca.mar_id)
                                                                LEFT JOIN tributacaopiscofins ON(produto.pis_id = tributacaopiscofins.pis_id) 
                                                                LEFT JOIN ncm ON(produto.ncm_id = ncm.ncm_id)
                                                                LEFT JOIN tipoprodutosped ON(produto.tpi_id = tipoprodutosped.tpi_id)
                                                                LEFT JOIN unidademedida ON(produto.ump_id = unidademedida.ump_id)
                                                                LEFT JOIN servicolc116 ON(produto.csv_id = servicolc116.csv_id)
                                                                LEFT JOIN cstorigemmercadoria ON(produto.orm_id = cstorigemmercadoria.orm_id)
                                                                LEFT JOIN naturezareceitaefd ON(tributacaopiscofins.nat_id = naturezareceitaefd.nat_id)
                                                                LEFT JOIN grupo ON(grupo.gru_id = produto.gru_id)
                                                                LEFT JOIN produtograde ON(produtograde.pro_id = produto.pro_id)
                                                                WHERE produto.emp_id = {0}";

            if (!string.IsNullOrEmpty(filtro))
            {
                parms.Add("%" + filtro + "%");
                parms.Add(filtro);

                sql += " AND (produto.pro_descricao ilike {1} OR produto.pro_modelo ilike {1} OR produto.pro_codigo = " + Convert.ToInt64(filtro.RetornaNumeros()).ToString() + " OR ncm.ncm_codigo = {2} OR produto.pro_ean = {2} OR produto.pro_codigoetiqueta = {2} " +
                "OR produto.pro_referencia = {2} OR produtograde.prg_ean = {2} OR produtograde.prg_codigoetiqueta = {2})";
            }

            // marca, grupo and subgrupo are ids written into the SQL as numbers. Each one given
            // narrows the result further.
            if (marca != null)
            {
                sql += " AND produto.mar_id = " + marca.ToString();
            }

            if (grupo != null)
            {
                sql += " AND produto.gru_id = " + grupo.ToString();
            }

            if (subgrupo != null)
            {
                sql += " AND produto.sgp_id = " + subgrupo.ToString();
            }

            // The extra condition text comes from FuncoesFiltrosAdicionaisAppService and is
            // appended exactly as returned.
            if (!string.IsNullOrEmpty(filtroAdicional))
            {
                var funcoes = new FuncoesFiltrosAdicionaisAppService();

                sql = sql + funcoes.MontarCondicaoFiltrosAdicionais(filtroAdicional);
            }

            // produtoAtivo 1 keeps only active products, and null or 2 applies no filter. Any
            // other value keeps only inactive ones: for example, 0 appends "and produto.pro_ativo
            // = False".
            if (produtoAtivo != null && produtoAtivo != null && produtoAtivo != 2)
            {
                bool valorAtivo = false;
                if (produtoAtivo == 1)
                {
                    valorAtivo = true;
                }

                sql = sql + " and produto.pro_ativo = " + valorAtivo.ToString();
            }

            if (precoMinimo != null || precoMaximo != null)
            {
                // The query is wrapped so that the computed aliases PrecoVendaMinimo and
                // PrecoVendaMaximo can be used in WHERE. Products with null prices fail these
                // comparisons and drop out.
                sql = "SELECT * FROM (" + sql + ") q WHERE ";

                if (precoMinimo != null)
                {
                    // The decimal point is forced to "." whatever the current culture, so 12,5 is
                    // written as "12.5".
                    sql += " PrecoVendaMinimo >= " + ((decimal)precoMinimo).ToString(new System.Globalization.NumberFormatInfo
                    {
                        NumberDecimalSeparator = ".",
                    });
                }

                if (precoMaximo != null)
                {
                    // " AND" is inserted only when a minimum condition already follows the WHERE.
                    sql += (precoMinimo != null ? " AND" : "") + " PrecoVendaMaximo <= " + ((decimal)precoMaximo).ToString(new System.Globalization.NumberFormatInfo
                    {
                        NumberDecimalSeparator = ".",
                    });
                }
            }

            if (!string.IsNullOrEmpty(ordem))
            {
                // The direction is the reverse of ListaProdutoComGradeFiltro: only a leading '-'
                // gives DESC, and any other character gives ASC.
                sql += " ORDER BY " + ValidaColunaOrdem(ordem.Substring(1, ordem.Length - 1)) + " " + (ordem[0] == '-' ? "DESC" : "ASC");

                // Paging needs both values and is reachable only when ordem is given, since
                // OFFSET/FETCH follows the ORDER BY.
                if (pagina != null && nroRegistros != null)
                {
                    sql += " OFFSET " + ((pagina - 1) * nroRegistros).ToString() + " ROWS FETCH NEXT " + nroRegistros.ToString() + " ROWS ONLY";
                }

            }

            return repositorio.ComandoSql(sql, parms);
        }

        /// <summary>
        /// Accepts only letters, digits, underscore, dot and comma. For example,
        /// "produto.pro_descricao,pro_codigo" passes, but any space, quote or parenthesis throws an
        /// ArgumentException naming ordem. With a comma list, the direction the callers append
        /// applies only to the last column.
        /// </summary>
        private static string ValidaColunaOrdem(string coluna)
        {
            if (!Regex.IsMatch(coluna, @"^[A-Za-z0-9_.,]+$"))
            {
                throw new ArgumentException("Ordem inválida.", "ordem");
            }

            return coluna;
        }
    }
}
