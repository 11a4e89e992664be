/*
 * Stores product images in a MongoDB repository and prepares the data used to transfer a product
 * between stock locations. Each incoming image, optionally LZString-compressed, is decoded, passed
 * through ImagemHelper.ResizeImage with a 1200 by 1200 limit, and saved as PNG base64 under a
 * running sequence number. Transfer data comes from raw SQL with positional placeholders. A CFOP
 * code is then picked from the tax regime, the CST or CSOSN, the contributor type and whether the
 * origin and destination states match. BuscarDadosProdutoTransferencia calls BuscarCustoProduto to
 * fill the cost, which comes from a database function or from the main price list.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Web;
using MelbeTro.Application;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Repositories;
using MelbeTro.Helpers;
using Image = System.Drawing.Image;

namespace MelbeTro.Application
{
    public partial class ProdutoAppService : EntidadeDownloadAppService, IProdutoAppService
    {
        /// <summary>
        /// Reads emp_id, pro_id, prg_id and imagens from a dynamic object, and principal and
        /// arquivo from each image, so a missing or mistyped member fails only at runtime in the
        /// binder. The single imagemComprimida flag applies to every image in the call. Returns
        /// true once all images are inserted.
        /// </summary>
        public bool IncluirImagens(dynamic imagensProduto, bool imagemComprimida = false)
        {
            try
            {
                MongoDbRepository<ProdutoImagem> rep = new MongoDbRepository<ProdutoImagem>();
                var imagemProduto = new ProdutoImagem();
                int codigoEmpresa = imagensProduto.emp_id;
                long codigoProduto = (long)imagensProduto.pro_id;

                // Counts the images already stored for this company and product, across all
                // grades. That count seeds the sequence: with none stored the first new image gets
                // 1 and the next 2; with three stored they get 3 and 4.
                var quantidadeImagens = rep.BuscarPor(i => i.emp_id == codigoEmpresa && i.pro_id == codigoProduto).Count();

                if (quantidadeImagens == 0)
                    quantidadeImagens = 1;

                foreach (var imagem in imagensProduto.imagens)
                {
                    imagemProduto = new ProdutoImagem();
                    imagemProduto.emp_id = imagensProduto.emp_id;
                    imagemProduto.prg_id = (long?)imagensProduto.prg_id;
                    imagemProduto.pro_id = (long)imagensProduto.pro_id;
                    imagemProduto.principal = (bool)imagem.principal;
                    imagemProduto.sequencia = quantidadeImagens;
                    // Compressed input holds LZString base64 text that decompresses into the plain
                    // base64 image string.
                    string base64img = imagemComprimida ? LZString.decompressFromBase64((string)imagem.arquivo) : (string)imagem.arquivo;
                    // Decoding, resizing and re-encoding means the stored content is always PNG
                    // base64, whatever format arrived.
                    string img = ImagemHelper.ImageToBase64(ImagemHelper.ResizeImage(ImagemHelper.Base64ToImage(base64img), 1200, 1200), ImageFormat.Png);
                    imagemProduto.conteudoImagem = img;
                    // Each image is inserted on its own, so if a later image fails, the earlier
                    // ones stay stored and the exception propagates.
                    rep.Incluir(imagemProduto);
                    quantidadeImagens++;
                }
                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Typed version of the dynamic overload with the same numbering rule, but the compression
        /// flag is read per image from ImagensDTO and nothing is returned.
        /// </summary>
        public void IncluirImagens(int codigoEmpresa, long codigoProduto, long? codigoGrade, List<ImagensDTO> imagensProduto)
        {
            try
            {
                MongoDbRepository<ProdutoImagem> rep = new MongoDbRepository<ProdutoImagem>();
                var imagemProduto = new ProdutoImagem();

                var quantidadeImagens = rep.BuscarPor(i => i.emp_id == codigoEmpresa && i.pro_id == codigoProduto).Count();

                if (quantidadeImagens == 0)
                    quantidadeImagens = 1;

                foreach (var imagem in imagensProduto)
                {
                    imagemProduto = new ProdutoImagem();
                    imagemProduto.emp_id = codigoEmpresa;
                    imagemProduto.prg_id = codigoGrade;
                    imagemProduto.pro_id = codigoProduto;
                    imagemProduto.principal = imagem.principal;
                    imagemProduto.sequencia = quantidadeImagens;
                    string base64img = imagem.imagemComprimida ? LZString.decompressFromBase64(imagem.base64img) : imagem.base64img;
                    string img = ImagemHelper.ImageToBase64(ImagemHelper.ResizeImage(ImagemHelper.Base64ToImage(base64img), 1200, 1200), ImageFormat.Png);
                    imagemProduto.conteudoImagem = img;
                    rep.Incluir(imagemProduto);
                    quantidadeImagens++;
                }
            }
            catch (Exception e)
            {
                throw e;
            }

        }

        public bool RemoverImagem(string idImagem)
        {
            try
            {
                MongoDbRepository<ProdutoImagem> rep = new MongoDbRepository<ProdutoImagem>();
                // The Guid constructor throws when idImagem is null or not in GUID format, before
                // the repository is queried.
                ProdutoImagem imagem = rep.RetornarPorId(new Guid(idImagem));

                if (imagem == null)
                    return false;

                // Returns false for an unknown id; otherwise returns whatever the repository's
                // delete reports.
                return rep.Excluir(imagem);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Fetches one product's tax data for a transfer, fills the CFOP chosen by the rules below,
        /// and sets pre_custoultimacompra through BuscarCustoProduto using the given location, cost
        /// type and grade.
        /// </summary>
        public CalculoICMSDTO BuscarDadosProdutoTransferencia(int codigoEmpresa, long codigoProduto, string ufDestino, string ufOrigem, int tipoContribuinte, int regimeTributarioEmpresa, int destinoOperacao, long codigoLocal, int tipoCusto, long? codigoProdutoGrade = null)
        {

            var rep = new RepositoryBase<CalculoICMSDTO>(new MelbeTroContext());
            string whereGrade = "";
            // Placeholder positions are fixed by insertion order: {0} destination state, {1}
            // origin state, {2} company, {3} product, {4} grade. The grade is added even when
            // null, but only the grade filter refers to {4}.
            var values = new List<object>();
            values.Add(ufDestino);
            values.Add(ufOrigem);
            values.Add(codigoEmpresa);
            values.Add(codigoProduto);
            values.Add(codigoProdutoGrade);

            string sql = " SELECT produto.pro_id, produto.pro_descricao, produto.pro_codigo, produto.pro_ean, unidademedida.ump_id, unidademedida.ump_descricao, \r\n                               unidademedida.ump_casasdecimais, cstorigemmercadoria.orm_id, ncm.ncm_id, ncm.ncm_codigo,ncm.ncm_percentual, \r\n                               produto.pro_servico, produto.pro_produto, mvaorigemdestino.mva_percmva, mvaorigemdestino.mva_percaliquotaicms, \r\n                               mvaorigemdestino.mva_percaliquotaicmsreducao, mvaorigemdestino.mva_ajustado, mvaorigemdestino.mva_simplesnacional,\r\n                               IcmsOrigemDestino.cst_id, IcmsOrigemDestino.cso_id\r\n                               FROM produto \r\n                               LEFT JOIN unidademedida ON(produto.ump_id = unidademedida.ump_id) \r\n                               LEFT JOIN cstorigemmercadoria ON(produto.orm_id = cstorigemmercadoria.orm_id) \r\n                               LEFT JOIN ncm ON(produto.ncm_id = ncm.ncm_id) \r\n                               LEFT JOIN IcmsUfProduto ON(produto.pro_id = IcmsUfProduto.pro_id and IcmsUfProduto.iup_uf = {1}) \r\n                               LEFT JOIN mvaorigemdestino ON(mvaorigemdestino.ncm_id = ncm.ncm_id AND mvaorigemdestino.mva_ufdestino = {0} AND mvaorigemdestino.mva_uforigem = {1}) \r\n                               LEFT JOIN IcmsOrigemDestino ON(IcmsOrigemDestino.icm_id = IcmsUfProduto.icm_id AND IcmsOrigemDestino.iod_uforigem = {1} AND IcmsOrigemDestino.iod_ufdestino = {0})";

            // The produtograde join and its filter are added only when a grade is given, so a
            // grade-less call reads the product row alone.
            if (codigoProdutoGrade != null)
            {
                sql += " LEFT JOIN produtograde on (produtograde.pro_id = produto.pro_id)";
                whereGrade = " AND produtograde.prg_id = {4}";
            }

            sql += "WHERE produto.emp_id = {2}\r\n                               AND produto.pro_id = {3} " + whereGrade;

            // First throws when the company and product (and grade, if given) match no row.
            var produto = rep.ComandoSql(sql, values).First();
            string cfoCfop = "";
            // Regime 3 classifies by the CST in cst_id; any other regime uses the CSOSN in cso_id.
            // In both branches, contributor types 1 and 4 get one code pair and every other type
            // gets the other. A 5 prefix means origin and destination states are equal, otherwise
            // 6. Example: regime 3, CST "60", type 2, different states gives "6408". A code
            // outside the listed values leaves cfoCfop empty.
            if (regimeTributarioEmpresa == 3)
            {
                //CST00 - Tributada integralmente | CST20 - Com redução de base de cálculo | CST 40 - Isenta
                //CST 41 - Não tributada | CST50 - Suspensão | CST51 - Diferimento | CST90 - Outras
                if (produto.cst_id == "00" || produto.cst_id == "20" || produto.cst_id == "40" ||
                    produto.cst_id == "41" || produto.cst_id == "50" || produto.cst_id == "51" ||
                    produto.cst_id == "90")
                {
                    if (tipoContribuinte == 1 || tipoContribuinte == 4)
                    {
                        cfoCfop = ufOrigem == ufDestino ? "5152" : "6152";
                    }
                    else
                    {
                        cfoCfop = ufOrigem == ufDestino ? "5151" : "6151";
                    }
                }
                //CST10 - Com cobrança por Substituição Tributária | CST30 - Isenta ou não tributada e com Substituição Tributária
                //CST60 - Somente cobrança por Substituição Tributária | CST70 - Com redução de base de cálculo e com Substituição Tributária
                else if (produto.cst_id == "10" || produto.cst_id == "30" || produto.cst_id == "60" || produto.cst_id == "70")
                {
                    if (tipoContribuinte == 1 || tipoContribuinte == 4)
                    {
                        cfoCfop = ufOrigem == ufDestino ? "5409" : "6409";
                    }
                    else
                    {
                        cfoCfop = ufOrigem == ufDestino ? "5408" : "6408";
                    }
                }
            }
            else
            {
                if (produto.cso_id == "101" || produto.cso_id == "102" || produto.cso_id == "103" || produto.cso_id == "300" ||
                   produto.cso_id == "400" || produto.cso_id == "900")
                {
                    if (tipoContribuinte == 1 || tipoContribuinte == 4)
                    {
                        cfoCfop = ufOrigem == ufDestino ? "5152" : "6152";
                    }
                    else
                    {
                        cfoCfop = ufOrigem == ufDestino ? "5151" : "6151";
                    }
                }
                // Tributado com mva / Isento com mva / Nao tributado com mva / Suspensao com mva
                else if (produto.cso_id == "201" || produto.cso_id == "202" || produto.cso_id == "203" || produto.cso_id ==
                         "500")
                {
                    if (tipoContribuinte == 1 || tipoContribuinte == 4)
                    {
                        cfoCfop = ufOrigem == ufDestino ? "5409" : "6409";
                    }
                    else
                    {
                        cfoCfop = ufOrigem == ufDestino ? "5408" : "6408";
                    }
                }
            }
            // When no Cfop row matches, the cfo fields stay as the DTO holds them, since the SQL
            // above selects no cfo columns.
            Cfop cfopPrevalente = new CfopRepository(new MelbeTroContext()).Buscar(c => c.cfo_cfop == cfoCfop);
            if (cfopPrevalente != null)
            {
                produto.cfo_cfop = cfopPrevalente.cfo_cfop;
                produto.cfo_descricao = cfopPrevalente.cfo_descricao;
                produto.cfo_id = cfopPrevalente.cfo_id;
            }
            produto.pre_custoultimacompra = BuscarCustoProduto(codigoEmpresa, codigoLocal, codigoProduto, tipoCusto, codigoProdutoGrade);

            return produto;
        }

        /// <summary>
        /// Grade-less overload that forwards a null grade.
        /// </summary>
        public decimal BuscarCustoProduto(int codigoEmpresa, long codigoLocal, long codigoProduto, int tipoCusto)
        {
            return BuscarCustoProduto(codigoEmpresa, codigoLocal, codigoProduto, tipoCusto, null);
        }

        public decimal BuscarCustoProduto(int codigoEmpresa, long codigoLocal, long codigoProduto, int tipoCusto, long? codigoProdutoGrade = null)
        {
            // Placeholder positions: {0} location, {1} product, {2} company, {3} grade.
            var values = new List<object>();
            values.Add(codigoLocal);
            values.Add(codigoProduto);
            values.Add(codigoEmpresa);
            values.Add(codigoProdutoGrade);
            var rep = new RepositoryBase<ValorProdutoTransferenciaDTO>(new MelbeTroContext());

            ValorProdutoTransferenciaDTO custo = null;
            decimal valorProdutoTransferencia = 0;

            string sql = "";
            // Cost type 2 calls f_ultimocustoprodutoestoque with 2 as its last argument. Type 1
            // reads the sale value from the price list. Any other value, including 0, calls the
            // function with 1.
            if (tipoCusto == 2)
            {
                sql = "select f_ultimocustoprodutoestoque({1}, {0}, {3}, 2) as valorProdutoTransferencia";
            }
            else if (tipoCusto == 1)
            {
                // Only an active main price list of the company qualifies, either tied to this
                // location or to none. If several rows match, FirstOrDefault takes whichever comes
                // first, as the query has no ordering.
                sql = @"select coalesce(lpi_valorvenda,0) as valorProdutoTransferencia
                              from ListaPrecoItem 
                              inner join ListaPreco on(ListaPreco.ltp_id = ListaPrecoItem.ltp_id)
                              inner join Produto on(Produto.pro_id = ListaPrecoItem.pro_id)
                              where ListaPrecoItem.pro_id = {1} 
                              and ListaPreco.ltp_principal = true
                              and ListaPreco.ltp_ativa = true
                              and ListaPreco.emp_id = {2}
                              and (ListaPreco.loc_id = {0} or ListaPreco.loc_id is null)";
                // Without a grade, items of every grade of the product can match, not only
                // grade-less ones.
                if (codigoProdutoGrade != null)
                {
                    sql += " and ListaPrecoItem.prg_id = {3}";
                }
            }
            else
            {
                sql = "select f_ultimocustoprodutoestoque({1}, {0}, {3}, 1) as valorProdutoTransferencia";
            }

            // No row yields a cost of 0.
            custo = rep.ComandoSql(sql, values).FirstOrDefault();
            if (custo != null)
            {
                valorProdutoTransferencia = Convert.ToDecimal(custo.valorProdutoTransferencia);
            }

            return valorProdutoTransferencia;
        }

        /// <summary>
        /// Lists the company's products with each grade and its main-list sale price for choosing
        /// items to transfer, optionally narrowed by a text filter.
        /// </summary>
        public IEnumerable<ListaProdutoPrecoDTO> ListaProdutosTransferencia(int codigoEmpresa, string filtro)
        {
            var values = new List<object>();
            values.Add(codigoEmpresa);

            var rep = new RepositoryBase<ListaProdutoPrecoDTO>(new MelbeTroContext());


            // descricaograde joins the grade's modality descriptions with spaces and falls back to
            // an empty string. The coalesce to 0 lets a product without grades match price items
            // that have no grade. The inner join to the main ListaPreco drops rows with no item in
            // a main list, and distinct removes repeated rows.
            string sql = @"select distinct produto.pro_id, produto.pro_descricao, produto.pro_codigo, produtograde.prg_id, produto.pro_codigoetiqueta, produto.pro_ean, produto.ump_id,
                            coalesce((select STRING_AGG(ModalidadeGrade.mgp_descricao, ' ') from produto_modalidadegrade
                            inner join ModalidadeGrade on (ModalidadeGrade.mgp_id = produto_modalidadegrade.mgp_id)    
                            where (ProdutoGrade.pro_id = Produto.pro_id and produto_modalidadegrade.prg_id = Produtograde.prg_id)), '') as descricaograde,								
                            listaprecoitem.lpi_valorvenda AS lpi_valorvenda
                            from produto
                            left join produtograde on(produtograde.pro_id = produto.pro_id)
                            left join listaprecoitem on(produto.pro_id = Listaprecoitem.pro_id and coalesce(produtograde.prg_id,0) = coalesce(Listaprecoitem.prg_id,0))
                            inner join ListaPreco on(ListaPrecoItem.ltp_id = ListaPreco.ltp_id and ListaPreco.ltp_principal = true) 
                            where produto.emp_id = {0}";

            if (!string.IsNullOrEmpty(filtro))
            {

                // Wrapping the filter in % makes every condition a substring match on {1}.
                values.Add("%" + filtro + "%");
                // pro_codigo is cast to text and compared with case-sensitive like. The other
                // fields use PostgreSQL's case-insensitive ilike, including the grade label code
                // prg_codigoetiqueta.
                sql += " AND (cast(pro_codigo as text) like {1} OR pro_ean ilike {1} OR pro_descricao ilike {1} OR pro_codigoetiqueta ilike {1}  OR prg_codigoetiqueta ilike {1})";
            }
            sql += " order by produto.pro_descricao asc";
            return rep.ComandoSql(sql, values);
        }


    }
}
