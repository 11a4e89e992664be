/*
 * Looks up product prices and searches products together with their sale price, and stores product
 * images. Each query method puts its values in a parameter list whose positions match the numbered
 * placeholders {0}, {1} and so on. It builds a raw PostgreSQL string, creates a new RepositoryBase
 * over a fresh MelbeTroContext, and hands both to ComandoSql or ComandoSqlPaginacao. Prices come
 * from ListaPrecoItem rows whose ListaPreco is marked principal and active. The single-price
 * lookup and both filtered searches also require the list to belong to the company and to the
 * given local or to no local. The image method decodes a base64 picture, resizes it to 1200 by
 * 1200, re-encodes it as PNG and inserts it through a MongoDB repository.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Interfaces.Repositories;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace MelbeTro.Application
{
    public partial class ProdutoAppService : EntidadeDownloadAppService, IProdutoAppService
    {
        /// <summary>
        /// Returns the lpi_valorvenda of the first row the query yields. When no row matches, it
        /// returns the lpi_valorvenda of a freshly constructed CalculoICMSDTO.
        /// </summary>
        public decimal BuscarPrecoProduto(int codigoEmpresa, long codigoLocal, long codigoProduto, long? codigoProdutoGrade = null)
        {
            // List positions fix the placeholders: {0} company, {1} local, {2} product, {3} grade.
            // The grade sits in the list even when null, but {3} only appears in the SQL when a
            // grade is given.
            var parametros = new List<Object> { codigoEmpresa, codigoLocal, codigoProduto, codigoProdutoGrade };

            // Rows are mapped onto CalculoICMSDTO only to carry the price column; no other member
            // of it is read here.
            RepositoryBase<CalculoICMSDTO> repository = new RepositoryBase<CalculoICMSDTO>(new MelbeTroContext());
            string sqlComando = @"select lpi_valorvenda 
                              from ListaPrecoItem 
                              inner join ListaPreco on(ListaPreco.ltp_id = ListaPrecoItem.ltp_id)
                              inner join Produto on(Produto.pro_id = ListaPrecoItem.pro_id)
                              where ListaPrecoItem.pro_id = {2} 
                              and ListaPreco.ltp_principal = true
                              and ListaPreco.ltp_ativa = true
                              and ListaPreco.emp_id = {0}
                              and (ListaPreco.loc_id = {1} or ListaPreco.loc_id is null)";

            // Without a grade, price items for every grade of the product match. The query has no
            // order by, so SQL does not fix which price comes first.
            if (codigoProdutoGrade.HasValue)
            {
                sqlComando += " and ListaPrecoItem.prg_id = {3}";
            }
            var precos = repository.ComandoSql(sqlComando, parametros);

            CalculoICMSDTO precoProduto = new CalculoICMSDTO();

            if (precos.Count() > 0)
            {
                precoProduto = precos.First();
            }

            return precoProduto.lpi_valorvenda;
        }

        /// <summary>
        /// Paginated search over active products of the company, one row per active grade. Because
        /// ListaPreco is inner joined after the left join to listaprecoitem, a row with no item on
        /// a matching principal list is dropped, so every returned product has a price.
        /// </summary>
        public RetornoHttp<ListaProdutoPrecoDTO> ListaProdutoFiltro(int codigoEmpresa, long codigoLocal, string filtro, int pagina = 0
            , int nroRegistros = 0, string ordem = null)
        {
            var parametros = new List<Object> { codigoEmpresa, codigoLocal };

            RepositoryBase<ListaProdutoPrecoDTO> repository = new RepositoryBase<ListaProdutoPrecoDTO>(new MelbeTroContext());
            // descricaograde joins the grade's modality descriptions with ", ", or is empty when
            // the grade has none. The coalesce(prg_id,0) join lets a product without grades, whose
            // null grade becomes 0, match a price item whose null prg_id also becomes 0.
            string sqlComandoCompleto =
                @"select distinct produto.pro_id, produto.pro_descricao, produto.pro_referencia, produto.pro_codigo, produtograde.prg_id, produto.pro_codigoetiqueta, produto.pro_ean, produto.ump_id,
							coalesce((select STRING_AGG(ModalidadeGrade.mgp_descricao, ', ') from ModalidadeGrade
                            left join produto_modalidadegrade on(ModalidadeGrade.mgp_id = produto_modalidadegrade.mgp_id)
                            where ProdutoGrade.pro_id = Produto.pro_id and  produto_modalidadegrade.prg_id = ProdutoGrade.prg_id
                            and ModalidadeGrade.mgp_id = produto_modalidadegrade.mgp_id
                             ),'') as descricaograde ,produtograde.prg_ean, produto.pro_usagrade,
                             listaprecoitem.lpi_valorvenda AS lpi_valorvenda,
                             --f_qtdeestoque(produto.pro_id, null, produtograde.prg_id) as estoque,
                             marca.mar_nome as descricaomarca
                             from produto
                             left join marca on (marca.mar_id = produto.mar_id)
                             left join produtograde on(produtograde.pro_id = produto.pro_id and produtograde.prg_ativa = true)
                             left join listaprecoitem on(produto.pro_id = Listaprecoitem.pro_id and coalesce(produtograde.prg_id,0) = coalesce(Listaprecoitem.prg_id,0))
                             inner join ListaPreco on(ListaPrecoItem.ltp_id = ListaPreco.ltp_id and ListaPreco.ltp_principal = true  and ListaPreco.ltp_ativa = true
                                 and ListaPreco.emp_id = {0} and (ListaPreco.loc_id = {1} or ListaPreco.loc_id is null)) 
                            where produto.emp_id = {0} and produto.pro_ativo = true";

            // The filter is upper-cased and wrapped in % for a contains match and becomes {2}; for
            // example "abc" turns into "%ABC%". Every column is compared with ilike, which ignores
            // case, and pro_codigo is cast to text so digits can match inside the code.
            if (!string.IsNullOrEmpty(filtro))
            {
                parametros.Add("%" + filtro.ToUpper() + "%");
                sqlComandoCompleto += @" AND (cast(pro_codigo as text) ilike {2} OR pro_ean ilike {2} OR UPPER(pro_descricao) ilike {2} OR pro_codigoetiqueta ilike {2} or prg_ean ilike {2} OR pro_referencia ilike {2})";
            }

            // A descending or other order only comes through ordem, which goes to
            // ComandoSqlPaginacao; when ordem is empty the SQL itself sorts by description.
            if (string.IsNullOrEmpty(ordem))
            {
                sqlComandoCompleto += @" order by produto.pro_descricao asc";
            }

            return repository.ComandoSqlPaginacao(sqlComandoCompleto,
                   parametros, pagina, nroRegistros, ordem);
        }

        /// <summary>
        /// Returns products with their price for the given grades, gathering each prg_id and
        /// writing them comma-separated straight into the IN clause; grades 5 and 7 give "in
        /// (5,7)". The price list is filtered only by principal and active, not by company or
        /// local.
        /// </summary>
        public IEnumerable<ListaProdutoPrecoDTO> ListaProdutoPelaGrade(List<GradeProdutoDTO> listaGrades)
        {
            var parametros = new List<Object>();

            List<long> listaIds = new List<long>();
            foreach(GradeProdutoDTO grade in listaGrades)
            {
                listaIds.Add(grade.prg_id);
            }

            parametros.Add(string.Join(",", listaIds));

            RepositoryBase<ListaProdutoPrecoDTO> repository = new RepositoryBase<ListaProdutoPrecoDTO>(new MelbeTroContext());
            string sqlComandoCompleto =
                @"select distinct produto.pro_id, produto.pro_descricao, produto.pro_codigo, produtograde.prg_id, produto.pro_codigoetiqueta, produto.pro_ean, produto.ump_id,
							coalesce((select STRING_AGG(ModalidadeGrade.mgp_descricao, ', ') from ModalidadeGrade
                            left join produto_modalidadegrade on(ModalidadeGrade.mgp_id = produto_modalidadegrade.mgp_id)
                            where ProdutoGrade.pro_id = Produto.pro_id and  produto_modalidadegrade.prg_id = ProdutoGrade.prg_id
                            and ModalidadeGrade.mgp_id = produto_modalidadegrade.mgp_id
                             ),'') as descricaograde ,produtograde.prg_ean, produto.pro_usagrade, listaprecoitem.lpi_valorvenda AS lpi_valorvenda
                             from produto
                             left join produtograde on(produtograde.pro_id = produto.pro_id and produtograde.prg_ativa = true)
                             left join listaprecoitem on(produto.pro_id = Listaprecoitem.pro_id and coalesce(produtograde.prg_id,0) = coalesce(Listaprecoitem.prg_id,0))
                             inner join ListaPreco on(ListaPrecoItem.ltp_id = ListaPreco.ltp_id and ListaPreco.ltp_principal = true  and ListaPreco.ltp_ativa = true) 
                            where produto.pro_ativo = true and produtograde.prg_id in ("+ string.Join(",", listaIds) + ")";
            

            return repository.ComandoSql(sqlComandoCompleto,
                   parametros);
        }

        /// <summary>
        /// Same search without grades. The price join is a left join, so products with no price
        /// still appear.
        /// </summary>
        public RetornoHttp<ListaProdutoPrecoDTO> ListaProdutoFiltroSemGrade(int codigoEmpresa, long codigoLocal, string filtro, int pagina = 0
            , int nroRegistros = 0, string ordem = null)
        {
            // The ListaPreco conditions sit inside the parenthesised join, so an item only
            // attaches when its list is principal, active and of the company and local. Otherwise
            // the product stays with a null price instead of vanishing.
            var parametros = new List<Object> { codigoEmpresa, codigoLocal };

            RepositoryBase<ListaProdutoPrecoDTO> repository = new RepositoryBase<ListaProdutoPrecoDTO>(new MelbeTroContext());
            string sqlComandoCompleto =
                @"select distinct produto.pro_id, produto.pro_descricao, produto.pro_codigo, produto.pro_codigoetiqueta, produto.pro_ean, produto.ump_id, produto.pro_usagrade,                           								
                             listaprecoitem.lpi_valorvenda AS lpi_valorvenda
                             from produto              
                             left join (listaprecoitem
                                 inner join ListaPreco on(ListaPrecoItem.ltp_id = ListaPreco.ltp_id and ListaPreco.ltp_principal = true  and ListaPreco.ltp_ativa = true
                                     and ListaPreco.emp_id = {0} and (ListaPreco.loc_id = {1} or ListaPreco.loc_id is null)))
                                 on(produto.pro_id = Listaprecoitem.pro_id) 
                            where produto.emp_id = {0} and produto.pro_ativo = true";

            if (!string.IsNullOrEmpty(filtro))
            {
                parametros.Add("%" + filtro.ToUpper() + "%");
                // Unlike the grade search, this filter does not look at prg_ean or pro_referencia.
                // The cast code uses like, which only matters for letters, since the pattern is
                // already upper-cased.
                sqlComandoCompleto += @" AND (cast(pro_codigo as text) like {2} OR pro_ean ilike {2} OR UPPER(pro_descricao) ilike {2} OR pro_codigoetiqueta ilike {2})";
            }

            if (string.IsNullOrEmpty(ordem))
            {
                sqlComandoCompleto += @" order by produto.pro_descricao asc";
            }

            return repository.ComandoSqlPaginacao(sqlComandoCompleto,
                   parametros, pagina, nroRegistros, ordem);
        }

        

        /// <summary>
        /// Finds active products of the company by code, EAN, label code or id. {0} is the raw
        /// search text, {1} the company and {2} a number taken from the digits of the text.
        /// </summary>
        public IEnumerable<ProdutoNotaDTO> ListaProdutoCodigo(int codigoEmpresa, string codigoBusca)
        {
            var parametros = new List<Object> { codigoBusca, codigoEmpresa };

            // When the extracted number is not positive, null is sent as {2}. A comparison with
            // null is never true in SQL, so only the text columns can then match.
            long? codigo =  Convert.ToInt64(TextoHelper.RetornaNumeros(codigoBusca));
            parametros.Add(codigo > 0 ? codigo : null);

            RepositoryBase<ProdutoNotaDTO> repository = new RepositoryBase<ProdutoNotaDTO>(new MelbeTroContext());
            // The left join yields one row per active grade, so a product whose grade EAN matches
            // can still appear once per grade. A product without grades gives one row with null
            // grade fields.
            string sqlComandoCompleto = @" SELECT Produto.pro_id, Produto.pro_descricao,  Produto.pro_codigo, Produto.pro_referencia, Produto.pro_codigoetiqueta, Produto.pro_ean,ProdutoGrade.prg_ean,ProdutoGrade.prg_id 
                 FROM Produto 
                 left join ProdutoGrade on (Produto.pro_id = ProdutoGrade.pro_id and produtograde.prg_ativa = true)
                 WHERE Produto.emp_id = {1}
                 AND Produto.pro_ativo = true 
                 AND (Produto.pro_codigo = {2} 
                 OR Produto.pro_ean = {0} 
                 OR ProdutoGrade.prg_ean = {0}
                 OR ProdutoGrade.prg_codigoetiqueta = {0}
                 OR Produto.pro_codigoetiqueta = {0}
                 OR Produto.pro_id = {2})";
          

            return repository.ComandoSql(sqlComandoCompleto,
                   parametros);
        }


        /// <summary>
        /// Reads pro_id, emp_id, prg_id, principal and arquivo from a dynamic object. A missing
        /// member or an incompatible type fails at run time inside the try and reaches the caller.
        /// It returns true only after the insert call returns.
        /// </summary>
        public bool IncluirImagem(dynamic imagemProduto, bool imagemComprimida = false)
        {
            try
            {
               long codigoProduto = (long)imagemProduto.pro_id;
                int codigoEmpresa = imagemProduto.emp_id;
                long? codigoProdutoGrade = imagemProduto.prg_id;


                MongoDbRepository<ProdutoImagem> repositoryImagem = new MongoDbRepository<ProdutoImagem>();


                // Every image stored here gets sequencia 1, whatever images the product already
                // has.
                ProdutoImagem imagem = new ProdutoImagem { 
                    emp_id = codigoEmpresa,
                    prg_id = (long?)imagemProduto.prg_id,
                    pro_id = codigoProduto,
                    principal = (bool)imagemProduto.principal,
                    sequencia = 1
                };

                string base64;

                // A compressed upload carries LZString output in base64 form, which is
                // decompressed back to the plain base64 image text before decoding.
                if (imagemComprimida == false)
                {
                    base64 = (string)imagemProduto.arquivo;
                }
                else
                { 
                    base64 = LZString.decompressFromBase64((string)imagemProduto.arquivo);
                }

                var img = ImagemHelper.Base64ToImage(base64);
                // Every upload is passed through ResizeImage with a 1200 by 1200 target and then
                // re-encoded as PNG, whatever format it arrived in.
                var imgResize = ImagemHelper.ResizeImage(img, 1200, 1200);
                var base64Resize = ImagemHelper.ImageToBase64(imgResize, System.Drawing.Imaging.ImageFormat.Png );

                imagem.conteudoImagem = base64Resize;

                repositoryImagem.Incluir(imagem);

               return true;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
