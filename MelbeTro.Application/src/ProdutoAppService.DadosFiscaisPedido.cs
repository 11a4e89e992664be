using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MelbeTro.Helpers;

namespace MelbeTro.Application
{
    public partial class ProdutoAppService : EntidadeDownloadAppService, IProdutoAppService
    {
        /// <summary>
        /// Counts the distinct products of a company that pass the same filters as the product
        /// listing. Placeholders {n} index into lstParametros, and codigoEmpresa is always {0}. The
        /// grade join can repeat a product once per grade, which is why the count uses DISTINCT.
        /// </summary>
        public int TotalRegistros(int codigoEmpresa, string filtro = null, string filtroAdicional = null, long? marca = null, long? grupo = null, long? subgrupo = null, decimal? precoMinimo = null, decimal? precoMaximo = null, bool gestorWeb = false)
        {
            List<object> lstParametros = new List<object>();
            lstParametros.Add(codigoEmpresa);

            var repository = new RepositoryBase<NroRegistrosDTO>(new MelbeTroContext());
            string comandoSql = @"SELECT COUNT(DISTINCT produto.pro_id) as TotalRegistros
                                FROM produto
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
                                LEFT JOIN produtograde ON(produtograde.pro_id = produto.pro_id) ";

            #region Query para quando precisa filtrar com preco minimo e preco maximo
            // A price range turns into an inner join with the price-list items, so products with
            // no item in the list are left out of the count.
            if (precoMinimo.HasValue || precoMaximo.HasValue)
            {
                comandoSql += @"INNER JOIN ListaPrecoItem ON (ListaPrecoItem.pro_id = produto.pro_id";
                if (precoMinimo.HasValue)
                {
                    // The bound is written into the SQL with "." as the decimal separator whatever
                    // the culture; for example, 12.5 becomes 12.5 rather than 12,5.
                    comandoSql += @" AND ListaPrecoItem.lpi_valorvenda >= " + precoMinimo.Value.ToString(new NumberFormatInfo() { NumberDecimalSeparator = "." });
                }

                if (precoMaximo.HasValue)
                {
                    comandoSql += @" AND ListaPrecoItem.lpi_valorvenda <= " + precoMaximo.Value.ToString(new NumberFormatInfo() { NumberDecimalSeparator = "." });
                }

                // Limits the price items to the company's principal, active list, and closes the
                // parenthesis opened by the join.
                comandoSql += @" AND ltp_id = (SELECT ltp_id FROM ListaPreco WHERE ListaPreco.emp_id = produto.emp_id AND ListaPreco.ltp_principal = true AND ListaPreco.ltp_ativa = true))";
            }
            #endregion

            comandoSql += @"WHERE produto.emp_id = {0}";

            if (!String.IsNullOrEmpty(filtro))
            {
                // {1} is the text wrapped in % for the ilike contains-tests and {2} is the exact
                // text. pro_codigo is compared with the digits taken from the text, converted to a
                // long.
                lstParametros.Add("%" + filtro + "%");
                lstParametros.Add(filtro);
                comandoSql += @" AND (produto.pro_descricao ilike {1} OR produto.pro_modelo ilike {1} OR produto.pro_codigo = " +Convert.ToInt64(TextoHelper.RetornaNumeros(filtro))+ @" OR ncm.ncm_codigo = {2} OR produto.pro_ean = {2} OR produto.pro_codigoetiqueta = {2} 
                OR produto.pro_referencia = {2} OR produtograde.prg_ean = {2} OR produtograde.prg_codigoetiqueta = {2})";
            }

            if (marca.HasValue)
            {
                lstParametros.Add(marca.Value);
                // The index comes from the list size, so it follows whatever was added before.
                // With a text filter, marca is {3}; without one, it is {1}.
                comandoSql += @" AND produto.mar_id = {" + (lstParametros.Count - 1) + "}";
            }

            if (grupo.HasValue)
            {
                lstParametros.Add(grupo.Value);
                comandoSql += @" AND produto.gru_id = {" + (lstParametros.Count - 1) + "}";
            }

            if (subgrupo.HasValue)
            {
                lstParametros.Add(subgrupo.Value);
                comandoSql += @" AND produto.sgp_id = {" + (lstParametros.Count - 1) + "}";
            }

            if (!String.IsNullOrEmpty(filtroAdicional))
            {
                FuncoesFiltrosAdicionaisAppService funcoesFiltrosAdicionaisAppService = new FuncoesFiltrosAdicionaisAppService();
                // The extra conditions are appended exactly as MontarCondicaoFiltrosAdicionais
                // returns them.
                comandoSql += funcoesFiltrosAdicionaisAppService.MontarCondicaoFiltrosAdicionais(filtroAdicional);
            }

            // COUNT always yields one row, so First does not run empty.
            return repository.ComandoSql(comandoSql, lstParametros).First().TotalRegistros;
        }

        /// <summary>
        /// Returns one product's registration data with its price on the company's principal,
        /// active list. The inner join on ListaPreco returns no row, and so null, when the company
        /// has no such list. lpi_valorvenda is null when the product has no item in that list.
        /// </summary>
        public ProdutoDTO RetornaDadosProduto(int codigoEmpresa, long codigoProduto)
        {
            List<object> lstParametros = new List<object>();
            lstParametros.Add(codigoEmpresa);
            lstParametros.Add(codigoProduto);

            var repository = new RepositoryBase<ProdutoDTO>(new MelbeTroContext());
            string comandoSql = @"SELECT produto.pro_id, produto.pro_descricao, produto.pro_datainclusao, subgrupo.sgp_id, subgrupo.sgp_nome, grupo.gru_id, grupo.gru_nome, marca.mar_id, marca.mar_nome, tributacaopiscofins.pis_id,
                                tributacaopiscofins.pis_descricao, ncm.ncm_id, ncm.ncm_descricao, ncm.ncm_codigo, ncm.cip_saida, tipoprodutosped.tpi_id, tipoprodutosped.tpi_descricao,
                                unidademedida.ump_id, unidademedida.ump_descricao, unidademedida.ump_casasdecimais, servicolc116.csv_id, servicolc116.csv_descricao,
                                cstorigemmercadoria.orm_id, cstorigemmercadoria.orm_descricao, naturezareceitaefd.nat_id, naturezareceitaefd.nat_descricao, produto.pro_codigo, produto.pro_ean, produto.pro_codigoetiqueta,
                                produto.pro_referencia, produto.pro_modelo, produto.pro_produto, produto.pro_servico, produto.pro_materiaprima, produto.pro_usabalanca,produto.pro_fabricacaopropria, produto.pro_ativo, produto.pro_eaninvalido, produto.pro_escalanaorelevante, produto.pro_cnpjfabricante, 
                                produto.pro_kitcomposicao, produto.pro_observacao, produto.pro_fci, produto.cen_id, ListaPrecoItem.lpi_valorvenda
                                FROM produto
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
                                inner JOIN ListaPreco ON(ListaPreco.emp_id = produto.emp_id AND ListaPreco.ltp_principal = true and ListaPreco.ltp_ativa = true)
                                LEFT JOIN ListaPrecoItem ON(ListaPrecoItem.pro_id = produto.pro_id AND ListaPrecoItem.ltp_id = ListaPreco.ltp_id)
                                WHERE produto.emp_id = {0} and produto.pro_id = {1}";

            return repository.ComandoSql(comandoSql, lstParametros).FirstOrDefault();
        }

        /// <summary>
        /// Lists the CFOP and ICMS rows of a fiscal operation that fit a product's tax situation,
        /// with the price and optionally a cost on the first row. The destination UF and indicator
        /// may be rewritten first, and the tax-regime rules then keep only the rows that fit.
        /// </summary>
        public IEnumerable<CalculoICMSDTO> BuscarDadosProduto(int codigoEmpresa, long codigoProduto, string ufDestino, long operacaoCodigo, string ufOrigem, int tipoContribuinte, int empresaEnquadramento, int destinoOperacao, long codigoLocal, string inscEstadual = null, int? custoTransferencia = null)
        {
            // An "EX" destination is handled as an internal operation: the origin UF is used and
            // destinoOperacao becomes 1.
            if (ufDestino == "EX")
            {
                ufDestino = ufOrigem;
                destinoOperacao = 1;
            }
            else if (ufDestino != ufOrigem && new RepositoryBase<OperacaoFiscal>(new MelbeTroContext()).BuscarPorId(operacaoCodigo).ope_indicadorpresenca == 1 && inscEstadual == null)
            {
                destinoOperacao = 1;
                ufDestino = ufOrigem;
            }
            List<object> lstParametros = new List<object>();
            lstParametros.Add(ufDestino);
            lstParametros.Add(ufOrigem);
            lstParametros.Add(codigoEmpresa);
            lstParametros.Add(codigoProduto);
            lstParametros.Add(operacaoCodigo);
            // Placeholders: {0} destination UF, {1} origin UF, {2} company, {3} product, {4}
            // operation, {5} destination indicator.
            lstParametros.Add(destinoOperacao);

            var repository = new RepositoryBase<CalculoICMSDTO>(new MelbeTroContext());
            // The cross joins are narrowed by WHERE to the CFOPs that operation {4} maps for
            // destination {5}. The result is one row per such CFOP and per ICMS row of the
            // product. ICMS and MVA figures join only for the exact UF pair and are null
            // otherwise.
            string comandoSql = @" SELECT produto.pro_id, produto.pro_descricao, produto.pro_codigo, produto.pro_ean, unidademedida.ump_id, unidademedida.ump_descricao,produto.pro_fabricacaopropria,
                     unidademedida.ump_casasdecimais, cstorigemmercadoria.orm_id, ncm.ncm_id, ncm.ncm_codigo,ncm.ncm_percentual, IcmsUfProduto.icm_id, tributacaoicms.icm_id, 
                     tributacaoicms.icm_descricao, TributacaoPisCofins.pis_id, TributacaoPisCofins.cpc_saidacstpis, TributacaoPisCofins.cpc_saidacstcofins, 
                     TributacaoPisCofins.cpc_entradacstpispf, TributacaoPisCofins.cpc_entradacstpispj, TributacaoPisCofins.cpc_entradacstcofinspf, TributacaoPisCofins.cpc_entradacstcofinspj,
                     TributacaoPisCofins.pis_saidapercpis, TributacaoPisCofins.pis_saidapercredbcpis, TributacaoPisCofins.pis_saidaperccofins, TributacaoPisCofins.pis_saidapercredbccofins,
                     icmsorigemdestino.icm_id, IcmsUfProduto.pro_id, icmsorigemdestino.cst_id, icmsorigemdestino.cso_id, icmsorigemdestino.iod_percicms, 
                     icmsorigemdestino.iod_percicmsreducaobc, icmsorigemdestino.iod_percdiferimentoicms,icmsorigemdestino.iod_uforigem, icmsorigemdestino.iod_ufdestino, 
                     produto.pro_servico, produto.pro_produto, OperacaoFiscal.ope_id, OperacaoCfop.ope_id, OperacaoCfop.opc_categoria, cfop.cfo_cfop, cfop.cfo_id, 
                     cfop.cfo_descricao, OperacaoCfop.cfo_id , OperacaoFiscal.ope_calculaicms, OperacaoFiscal.ope_calculaicmsst,OperacaoFiscal.ope_calculaipi, 
                     OperacaoFiscal.ope_calculapiscofins, OperacaoFiscal.ope_calculaissqn, OperacaoFiscal.tip_id, mvaorigemdestino.mva_uforigem, mvaorigemdestino.mva_ufdestino,
                     mvaorigemdestino.mva_percmva, mvaorigemdestino.mva_percaliquotaicms, 
                     mvaorigemdestino.mva_percaliquotaicmsreducao, mvaorigemdestino.mva_ajustado, mvaorigemdestino.mva_simplesnacional, coalesce(ListaPrecoItem.lpi_valorvenda,0) 
                     FROM produto 
                     LEFT JOIN unidademedida ON(produto.ump_id = unidademedida.ump_id) 
                     LEFT JOIN cstorigemmercadoria ON(produto.orm_id = cstorigemmercadoria.orm_id) 
                     LEFT JOIN ncm ON(produto.ncm_id = ncm.ncm_id) 
                     LEFT JOIN TributacaoPisCofins ON(produto.pis_id = TributacaoPisCofins.pis_id) 
                     LEFT JOIN IcmsUfProduto ON(produto.pro_id = IcmsUfProduto.pro_id) 
                     LEFT JOIN tributacaoicms ON(IcmsUfProduto.icm_id = TributacaoIcms.icm_id) 
                     LEFT JOIN icmsorigemdestino ON(IcmsUfProduto.icm_id = icmsorigemdestino.icm_id  AND icmsorigemdestino.iod_ufdestino = {0}
                     AND icmsorigemdestino.iod_uforigem = {1}) 
                     LEFT JOIN mvaorigemdestino ON(mvaorigemdestino.ncm_id = ncm.ncm_id AND  mvaorigemdestino.mva_ufdestino = {0}
                     AND mvaorigemdestino.mva_uforigem = {1})
                     CROSS JOIN OperacaoFiscal
                     CROSS JOIN OperacaoCfop 
                     CROSS JOIN CFOP 
                     inner JOIN ListaPreco ON(ListaPreco.emp_id = produto.emp_id AND ListaPreco.ltp_principal = true and ListaPreco.ltp_ativa = true)
                     LEFT JOIN ListaPrecoItem ON(ListaPrecoItem.pro_id = produto.pro_id AND ListaPrecoItem.ltp_id = ListaPreco.ltp_id)
                     WHERE produto.emp_id = {2}
                     AND produto.pro_id = {3}
                     AND OperacaoFiscal.ope_id = {4}
                     AND OperacaoCfop.ope_id = {4}
                     AND (OperacaoFiscal.ope_id = OperacaoCfop.ope_id) AND (cfop.cfo_id = OperacaoCfop.cfo_id)
                     AND operacaocfop.opc_destinooperacao = {5}";

            var listaRetorno = new List<CalculoICMSDTO>();
            foreach (CalculoICMSDTO calculoICMSDTO in repository.ComandoSql(comandoSql, lstParametros).ToList())
            {
                // Enquadramento 1 or 2 filters on the CSOSN, and any other value filters on the
                // CST. A row is kept only when its CFOP category fits that code, and rows with
                // codes not listed are dropped.
                if (empresaEnquadramento == 1 || empresaEnquadramento == 2)
                {
                    if (calculoICMSDTO.cso_id == "101" || calculoICMSDTO.cso_id == "102" || calculoICMSDTO.cso_id == "103")
                    {
                        // With CSOSN 101 to 103, only category 1 is kept, and only for products
                        // that are not own manufacture.
                        if (calculoICMSDTO.opc_categoria == 1 && !calculoICMSDTO.pro_fabricacaopropria)
                            listaRetorno.Add(calculoICMSDTO);
                    }
                    else if (calculoICMSDTO.cso_id == "201" || calculoICMSDTO.cso_id == "202" || calculoICMSDTO.cso_id == "203")
                    {
                        // CSOSN 201 to 203 need category 2 and an own-manufactured product.
                        if (calculoICMSDTO.opc_categoria == 2 && calculoICMSDTO.pro_fabricacaopropria)
                            listaRetorno.Add(calculoICMSDTO);
                    }
                    else if (calculoICMSDTO.cso_id == "300")
                    {
                        if (calculoICMSDTO.opc_categoria == 1 || calculoICMSDTO.opc_categoria == 2)
                            listaRetorno.Add(calculoICMSDTO);
                    }
                    else if (calculoICMSDTO.cso_id == "400")
                    {
                        if (calculoICMSDTO.opc_categoria == 1 || calculoICMSDTO.opc_categoria == 2)
                            listaRetorno.Add(calculoICMSDTO);
                    }
                    else if (calculoICMSDTO.cso_id == "500")
                    {
                        // CSOSN 500 keeps only category 4 rows.
                        if (calculoICMSDTO.opc_categoria == 4)
                            listaRetorno.Add(calculoICMSDTO);
                    }
                    else if (calculoICMSDTO.cso_id == "900")
                    {
                        // CSOSN 900 keeps categories 1, 2, 3 and 5, and drops 4.
                        if (calculoICMSDTO.opc_categoria == 1 || calculoICMSDTO.opc_categoria == 2 || calculoICMSDTO.opc_categoria == 3 || calculoICMSDTO.opc_categoria == 5)
                            listaRetorno.Add(calculoICMSDTO);
                    }
                }
                else
                {
                    if (calculoICMSDTO.cst_id == "00")
                    {
                        if (calculoICMSDTO.opc_categoria == 1)
                            listaRetorno.Add(calculoICMSDTO);
                    }
                    else if (calculoICMSDTO.cst_id == "10")
                    {
                        // CST 10 keeps categories 5 and 1; CST 70 below follows the same rule.
                        if (calculoICMSDTO.opc_categoria == 5)
                            listaRetorno.Add(calculoICMSDTO);
                        else if (calculoICMSDTO.opc_categoria == 1)
                            listaRetorno.Add(calculoICMSDTO);
                    }
                    else if (calculoICMSDTO.cst_id == "20")
                    {
                        if (calculoICMSDTO.opc_categoria == 1 || calculoICMSDTO.opc_categoria == 2)
                            listaRetorno.Add(calculoICMSDTO);
                    }
                    else if (calculoICMSDTO.cst_id == "30")
                    {
                        // CST 30 keeps only category 5.
                        if (calculoICMSDTO.opc_categoria == 5)
                            listaRetorno.Add(calculoICMSDTO);
                    }
                    else if (calculoICMSDTO.cst_id == "40")
                    {
                        if (calculoICMSDTO.opc_categoria == 1 || calculoICMSDTO.opc_categoria == 2)
                            listaRetorno.Add(calculoICMSDTO);
                    }
                    else if (calculoICMSDTO.cst_id == "41")
                    {
                        if (calculoICMSDTO.opc_categoria == 1 || calculoICMSDTO.opc_categoria == 2)
                            listaRetorno.Add(calculoICMSDTO);
                    }
                    else if (calculoICMSDTO.cst_id == "50")
                    {
                        if (calculoICMSDTO.opc_categoria == 1 || calculoICMSDTO.opc_categoria == 2)
                            listaRetorno.Add(calculoICMSDTO);
                    }
                    else if (calculoICMSDTO.cst_id == "51")
                    {
                        // CST 51 also accepts category 3, unlike the other CSTs kept under
                        // categories 1 and 2.
                        if (calculoICMSDTO.opc_categoria == 1 || calculoICMSDTO.opc_categoria == 2 || calculoICMSDTO.opc_categoria == 3)
                            listaRetorno.Add(calculoICMSDTO);
                    }
                    else if (calculoICMSDTO.cst_id == "60")
                    {
                        // CST 60 keeps only category 4, matching CSOSN 500 in the other regime.
                        if (calculoICMSDTO.opc_categoria == 4)
                            listaRetorno.Add(calculoICMSDTO);
                    }
                    else if (calculoICMSDTO.cst_id == "70")
                    {
                        if (calculoICMSDTO.opc_categoria == 5)
                            listaRetorno.Add(calculoICMSDTO);
                        else if (calculoICMSDTO.opc_categoria == 1)
                            listaRetorno.Add(calculoICMSDTO);
                    }
                    else if (calculoICMSDTO.cst_id == "90")
                    {
                        if (calculoICMSDTO.opc_categoria == 1 || calculoICMSDTO.opc_categoria == 2 || calculoICMSDTO.opc_categoria == 3 || calculoICMSDTO.opc_categoria == 5)
                            listaRetorno.Add(calculoICMSDTO);
                    }
                }
            }

            // Only the first row gets the price and, when asked, the cost. The other rows keep the
            // query's coalesced price.
            if (listaRetorno.Count() > 0)
            {
                listaRetorno[0].lpi_valorvenda = BuscarPrecoProduto(codigoEmpresa, codigoLocal, codigoProduto);

                if (custoTransferencia != null)
                {
                    // custoTransferencia picks which cost BuscarCustoProduto returns, and the
                    // result goes into pre_custoultimacompra.
                    listaRetorno[0].pre_custoultimacompra = BuscarCustoProduto(codigoEmpresa, codigoLocal, codigoProduto, (int)custoTransferencia);
                }
            }
            else
            {
                // When nothing fits, one empty row with null CFOP fields is returned, so callers
                // always get at least one element carrying the price.
                listaRetorno.Add(new CalculoICMSDTO());
                listaRetorno[0].cfo_id = null;
                listaRetorno[0].cfo_cfop = null;
                listaRetorno[0].cfo_descricao = null;

                listaRetorno[0].lpi_valorvenda = BuscarPrecoProduto(codigoEmpresa, codigoLocal, codigoProduto);
                if (custoTransferencia != null)
                {
                    listaRetorno[0].pre_custoultimacompra = BuscarCustoProduto(codigoEmpresa, codigoLocal, codigoProduto, (int)custoTransferencia);
                }
            }

            return listaRetorno;
        }

        /// <summary>
        /// Loads a product for an order with ICMS and MVA data for the UF pair and a price or cost.
        /// The grade id is always added as {4}, even when null, and is referenced only when a grade
        /// is given.
        /// </summary>
        public IEnumerable<ProdutoDTO> BuscaProdutoPedido(int codigoEmpresa, long codigoProduto, long codigoLocal, string ufOrigem, string ufDestino, int? custoTransferencia = null, long? codigoProdutoGrade = null)
        {
            var produtoRepository = new ProdutoRepository(new MelbeTroContext());
            List<object> lstParametros = new List<object>();

            string condicaoGrade = "";
            lstParametros.Add(ufDestino);
            lstParametros.Add(ufOrigem);
            lstParametros.Add(codigoEmpresa);
            lstParametros.Add(codigoProduto);
            lstParametros.Add(codigoProdutoGrade);

            // The ICMS UF pair is tested in WHERE rather than in the join. Rows therefore come
            // back only when the product has ICMS data for exactly that origin and destination.
            var repository = new RepositoryBase<ProdutoDTO>(new MelbeTroContext());
            string comandoSql = @"SELECT produto.pro_id, produto.pro_descricao, produto.pro_codigo, produto.pro_ean, unidademedida.ump_id, unidademedida.ump_descricao, 
                      unidademedida.ump_casasdecimais, ncm.ncm_codigo, ncm.ncm_percentual, icmsorigemdestino.icm_id,   icmsorigemdestino.cst_id, icmsorigemdestino.iod_percicms, 
                      icmsorigemdestino.iod_percicmsreducaobc, mvaorigemdestino.mva_percmva, mvaorigemdestino.mva_percaliquotaicms, mvaorigemdestino.mva_percaliquotaicmsreducao, 
                      mvaorigemdestino.mva_ajustado, mvaorigemdestino.mva_simplesnacional, ListaPrecoItem.lpi_valorvenda
                      FROM produto
                      inner JOIN ListaPreco ON(ListaPreco.emp_id = produto.emp_id AND ListaPreco.ltp_principal = true and ListaPreco.ltp_ativa = true)
                      LEFT JOIN unidademedida ON(produto.ump_id = unidademedida.ump_id) 
                      LEFT JOIN IcmsUfProduto ON(produto.pro_id = IcmsUfProduto.pro_id) 
                      LEFT JOIN ncm ON(produto.ncm_id = ncm.ncm_id)
                      LEFT JOIN icmsorigemdestino ON(IcmsUfProduto.icm_id = icmsorigemdestino.icm_id) 
                      LEFT JOIN mvaorigemdestino ON(mvaorigemdestino.ncm_id = ncm.ncm_id AND  mvaorigemdestino.mva_ufdestino = {0} AND mvaorigemdestino.mva_uforigem = {1})
                      LEFT JOIN ListaPrecoItem ON(ListaPrecoItem.pro_id = produto.pro_id AND ListaPrecoItem.ltp_id = ListaPreco.ltp_id)
                     ";

            if (codigoProdutoGrade.HasValue)
            {
                // The grade table is joined only when a grade is asked for; otherwise the
                // product's grades do not multiply the rows.
                comandoSql += @" LEFT JOIN produtograde ON(produtograde.pro_id = produto.pro_id) ";
                condicaoGrade = " AND produtograde.prg_id = {4}";
            }


            comandoSql += @" WHERE produto.emp_id = {2}
                      AND icmsorigemdestino.iod_ufdestino = {0}
                      AND icmsorigemdestino.iod_uforigem = {1}
                      AND produto.pro_id = {3}" + condicaoGrade;

            var listaRetorno = repository.ComandoSql(comandoSql, lstParametros).ToList();

            // When nothing matches, a single row is created that carries only the product's
            // description; BuscarPorId loads that description.
            if (listaRetorno.Count() <= 0)
            {
                listaRetorno.Add(new ProdutoDTO());
                Produto produto = produtoRepository.BuscarPorId(codigoProduto);
                listaRetorno[0].pro_descricao = produto.pro_descricao;
            }

            // The first row's dpr_precovenda holds the transfer cost when custoTransferencia is
            // given, or the price for the local and grade otherwise.
            if (custoTransferencia != null)
            {
                listaRetorno[0].dpr_precovenda = BuscarCustoProduto(codigoEmpresa, codigoLocal, codigoProduto, (int)custoTransferencia, codigoProdutoGrade);
            }
            else
            {
                listaRetorno[0].dpr_precovenda = BuscarPrecoProduto(codigoEmpresa, codigoLocal, codigoProduto, codigoProdutoGrade);
            }


            return listaRetorno;
        }

        /// <summary>
        /// Loads a product for a quote with its unit of measure and list price. The inner join on
        /// ListaPreco returns nothing when the company has no principal active list.
        /// </summary>
        public IEnumerable<ProdutoDTO> BuscaProdutoOrcamento(int codigoEmpresa, long codigoLocal, long codigoProduto)
        {
            List<object> lstParametros = new List<object>();
            var produtoRepository = new ProdutoRepository(new MelbeTroContext());
            lstParametros.Add(codigoEmpresa);
            lstParametros.Add(codigoProduto);

            var repository = new RepositoryBase<ProdutoDTO>(new MelbeTroContext());
            string comandoSql = @"SELECT produto.pro_id, produto.pro_descricao, produto.pro_codigo, produto.pro_ean, unidademedida.ump_id, unidademedida.ump_descricao, 
                       unidademedida.ump_casasdecimais, ListaPrecoItem.lpi_valorvenda
                       FROM produto
                       LEFT JOIN unidademedida ON(produto.ump_id = unidademedida.ump_id)
                       inner JOIN ListaPreco ON(ListaPreco.emp_id = produto.emp_id AND ListaPreco.ltp_principal = true and ListaPreco.ltp_ativa = true)
                       LEFT JOIN ListaPrecoItem ON(ListaPrecoItem.pro_id = produto.pro_id AND ListaPrecoItem.ltp_id = ListaPreco.ltp_id)
                       WHERE produto.emp_id = {0} AND produto.pro_id = {1}";

            List<ProdutoDTO> produtoDTORetorno = repository.ComandoSql(comandoSql, lstParametros).ToList();
            if (produtoDTORetorno.Count() > 0)
            {
                // dpr_precovenda comes from BuscarPrecoProduto for the local, apart from the list
                // price read by the query.
                produtoDTORetorno[0].dpr_precovenda = BuscarPrecoProduto(codigoEmpresa, codigoLocal, codigoProduto);
            }
            else
            {
                // With no row, a placeholder row is filled with the price and the product's
                // description, so the list returned always has one element.
                produtoDTORetorno.Add(new ProdutoDTO());
                produtoDTORetorno[0].dpr_precovenda = BuscarPrecoProduto(codigoEmpresa, codigoLocal, codigoProduto);
                Produto produto = produtoRepository.BuscarPorId(codigoProduto);
                produtoDTORetorno[0].pro_descricao = produto.pro_descricao;
            }

            return produtoDTORetorno;
        }
    }
}
