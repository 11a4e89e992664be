/*
 * Handles editing, deleting and looking up products for a company. Editar runs inside a
 * UnitOfWork, so every repository and app service it creates shares work.contexto and is committed
 * or rolled back together. The other methods each open their own MelbeTroContext, either through
 * repositories and LINQ filters or through SQL with numbered placeholders filled in order from an
 * object list. Product lookups by text or barcode return entities or DTOs, or null when nothing
 * matches.
 */
using Newtonsoft.Json;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.DTO;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace MelbeTro.Application
{
    public partial class ProdutoAppService : EntidadeDownloadAppService, IProdutoAppService
    {

        #region EDITAR
        /// <summary>
        /// Editar
        /// </summary>
        /// <param name="codigoEmpresa"></param>
        /// <param name="prd"></param>
        /// <returns></returns>
        public Produto Editar(int codigoEmpresa, long codigoLocal, Domain.DTO.API.Produto prd)
        {
            // Every repository and service below is built on work.contexto, so the product update,
            // ICMS rows, price items and stock entry all go in at the single Commit, or are undone
            // by Rollback.
            using (var work = new UnitOfWork())
            {
                try
                {
                    ProdutoRepository _repositorio = new ProdutoRepository(work.contexto);
                    // prd.orm, prd.tpi, prd.ump and prd.cen must be non-null, because their ids
                    // are read directly below.
                    Produto prod = _repositorio.BuscarPorId(prd.pro_id);

                    prod.SetSgp_Id(prd.sgp_id);
                    prod.SetGru_Id(prd.gru_id);
                    prod.SetMar_Id(prd.mar_id);
                    prod.SetOrm_Id(prd.orm.orm_id);
                    prod.SetTpi_Id(prd.tpi.tpi_id);
                    prod.SetUmp_Id(prd.ump.ump_id);
                    prod.SetCsv_Id(prd.csv_id);
                    prod.SetNcm_Id(prd.ncm_id);
                    prod.SetPis_Id(prd.pis_id);
                    prod.SetPro_Ean(prd.pro_ean);
                    prod.SetPro_CodigoEtiqueta(prd.pro_codigoetiqueta);
                    prod.SetPro_Descricao(prd.pro_descricao);
                    prod.SetPro_Referencia(prd.pro_referencia);
                    prod.SetPro_Modelo(prd.pro_modelo);
                    prod.SetPro_Produto(prd.pro_produto);
                    prod.SetPro_Servico(prd.pro_servico);
                    prod.SetPro_MateriaPrima(prd.pro_materiaprima);
                    prod.SetPro_Ativo(prd.pro_ativo);
                    prod.SetPro_Observacao(prd.pro_observacao);
                    prod.SetPro_Fci(prd.pro_fci);
                    prod.SetPro_KitComposicao(prd.pro_kitcomposicao);
                    prod.SetCen_Id(prd.cen.cen_id);
                    prod.SetPro_UsaBalanca(prd.pro_usabalanca);
                    prod.SetPro_EanInvalido(prd.pro_eaninvalido);
                    // A missing escala flag is treated as false, and that value is written back
                    // into the incoming DTO before the cast.
                    if (!prd.pro_escalanaorelevante.HasValue)
                        prd.pro_escalanaorelevante = false;
                    prod.SetPro_EscalaNaoRelevante((bool)prd.pro_escalanaorelevante);
                    prod.SetPro_CnpjFabricante(prd.pro_cnpjfabricante);
                    prod.SetPro_Markup(prd.pro_markup);
                    prod.SetPro_FabricacaoPropria(prd.pro_fabricacaopropria);

                    // The product is saved before the dependent rows so that they refer to its
                    // current state; the transaction is still open at this point.
                    _repositorio.Editar(prod);
                    _repositorio.Salvar();

                    //Editar ICMS por UF
                    IcmsUfProdutoAppService ipApp = new IcmsUfProdutoAppService(work.contexto);

                    // Hands the whole prd.icmsUf payload to the ICMS-by-state service for this
                    // product id.
                    ipApp.Incluir((int)prod.pro_id, prd.icmsUf);

                    //Incluir Lista de Preços
                    ListaPrecoItemAppService lpiApp = new ListaPrecoItemAppService(work.contexto);
                    // prd.listaPreco must not be null. An empty list skips this step.
                    if (prd.listaPreco.Count > 0)
                    {

                        foreach (var preco in prd.listaPreco)
                        {
                            // An entry with no lpi_id is a new price item on list ltp_id and is
                            // inserted with a null grade. An entry that has an lpi_id updates that
                            // existing item's price, commission and commission flag.
                            if (!preco.lpi_id.HasValue)
                                lpiApp.Incluir(preco.ltp_id, prd.pro_id, null, preco.lpi_valorvenda, preco.lpi_perccomissao, preco.lpi_naocalculacomissao);
                            else
                                lpiApp.Editar(preco.lpi_id.Value, preco.lpi_valorvenda, preco.lpi_perccomissao, preco.lpi_naocalculacomissao);
                        }

                    }

                    //Verifica se é pra incluir uma lista de preço
                    if (prd.lpi_valorvenda > 0)
                    {
                        // A positive lpi_valorvenda sets the product's price on the company's
                        // active principal list. For example, if 10.50 is sent and the list
                        // already has a non-grade item for this product, only the price changes to
                        // 10.50 and the item's commission settings are kept. Otherwise a new item
                        // is added at 10.50 with a null commission and the flag set to false.
                        var listaPadrao = (new RepositoryBase<ListaPreco>(work.contexto)).Buscar(l => l.ltp_principal == true && l.emp_id == codigoEmpresa && l.ltp_ativa == true);
                        if (listaPadrao != null)
                        {
                            // prg_id == null restricts the match to the product-level item, so
                            // price items belonging to grades are left alone.
                            var listaItem = (new RepositoryBase<ListaPrecoItem>(work.contexto)).Buscar(li => li.ltp_id == listaPadrao.ltp_id && li.pro_id == prod.pro_id && li.prg_id == null);
                            if (listaItem != null)
                                lpiApp.Editar(listaItem.lpi_id, prd.lpi_valorvenda, listaItem.lpi_perccomissao, listaItem.lpi_naocalculacomissao);
                            else
                            {
                                lpiApp.Incluir(listaPadrao.ltp_id, prod.pro_id, null, prd.lpi_valorvenda, null, false);
                            }

                        }
                        else//Caso não tenha nenhuma lista de preço, cria a padrão e adiciona o item da lista de preço.
                        {
                            // No active principal list exists for this company, so one is created
                            // and made principal and active, and the price item is added to it.
                            MelbeTro.Data.Repositories.ListaPrecoRepository _listaPrecoRepositorio = new Data.Repositories.ListaPrecoRepository(work.contexto);

                            ListaPreco listaPreco = new ListaPreco(codigoEmpresa, null, "LISTA DE PREÇO PADRÃO", System.DateTime.Today.ToLocalTime(), null, true, true, true);
                            _listaPrecoRepositorio.Inserir(listaPreco);
                            // The new list is saved first so that the item insert below can use
                            // its ltp_id.
                            _listaPrecoRepositorio.Salvar();

                            lpiApp.Incluir(listaPreco.ltp_id, prod.pro_id, null, prd.lpi_valorvenda, null, false);
                        }
                    }


                    //Excluindo Imagens de Produto
                    MongoDbRepository<ProdutoImagem> _mongPiRepositorio = new MongoDbRepository<ProdutoImagem>();


                    // Every image document stored for this product is removed. This repository is
                    // created without work.contexto.
                    foreach (var pi in _mongPiRepositorio.BuscarPor(i => i.pro_id == prod.pro_id))
                    {
                        _mongPiRepositorio.Excluir(pi);
                    }

                    //Incluindo Estoque
                    if (prd.estoque != null)
                    {
                        // Stock is touched only when the payload carries an estoque block.
                        EstoqueAppService _estoqueAppService = new EstoqueAppService(work.contexto);

                        //Só irá dar entrada no item solicitado caso alterar o valor da Última Compra.
                        if (_estoqueAppService.BuscaCustosProduto(prod.pro_id, codigoLocal).pre_custoultimacompra != prd.estoque.pre_custoultimacompra)
                        {
                            // The product code, description and pro_id go into the record's
                            // description text so that the automatic entry can be traced back to
                            // this edit.
                            _estoqueAppService.IncluirRegistroEntrada(codigoLocal, prod.pro_id, 0, null, null, 0, null, prd.estoque.pre_custoultimacompra, null, null, null, null, prd.estoque.pre_custoultimacompra,                                                        
                                                        string.Format("Registro Gerado Automaticamente, Alteração de Cadastro de Produto: {0} - {1} (pro_id: {2})", prod.pro_codigo.ToString(), prod.pro_descricao, prod.pro_id), true);
                        }
                    }

                    // Reached only when every step above succeeded. The product returned is the
                    // tracked entity with the new values.
                    work.Commit();

                    return prod;
                }
                catch (Exception ex)
                {
                    // Any failure undoes the whole transaction and the exception is thrown again
                    // to the caller.
                    work.Rollback();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Stores a product's custom fields and extra fields. It uses this._contexto, not a
        /// UnitOfWork, and saves each extra field one at a time.
        /// </summary>
        private void SalvarDadosCamposAdicionaisProduto(int codigoEmpresa, long idProduto, Domain.DTO.API.ProdutoDTO dadosProduto)
        {

            try
            {
                #region PRODUTO CAMPOS PERSONALIZADOS

                // Custom fields are passed as they are to their own service, and only when at
                // least one is present.
                if (dadosProduto.produtoCampoPersonalizado != null && dadosProduto.produtoCampoPersonalizado.Count() > 0)
                {
                    ProdutoCampoPersonalizadoAppService _produtoCampoPersonalizadoAppService = new ProdutoCampoPersonalizadoAppService();
                    _produtoCampoPersonalizadoAppService.Salvar(dadosProduto.produtoCampoPersonalizado);
                }

                #endregion

                #region CAMPOS ADICIONAIS

                // camposAdicionais is a JSON object whose keys name the fields and whose values
                // are the contents. An empty or null string skips the whole step.
                if (!string.IsNullOrEmpty(dadosProduto.camposAdicionais))
                {
                    //Instância dos repositórios
                    ProdutoCampoAdicionalRepository _produtoCampoAdicionalRepositorio = new ProdutoCampoAdicionalRepository(this._contexto);
                    CampoAdicionalRepository _campoAdicionalRepositorio = new CampoAdicionalRepository(this._contexto);

                    //Deserializa o json do campo como dictionary
                    var campos = JsonConvert.DeserializeObject<Dictionary<string, object>>(dadosProduto.camposAdicionais);

                    // Each key is handled on its own, so keys that don't match a field are ignored
                    // without an error.
                    foreach (var campo in campos)
                    {
                        // The key is matched to a field's cac_model ignoring case, within this
                        // company, and only for fields linked to products through
                        // CampoAdicionalProduto.
                        CampoAdicional campoAdicional = _campoAdicionalRepositorio.Buscar(c => c.emp_id == codigoEmpresa
                                                                                            && c.cac_model.ToLower() == campo.Key.ToLower()
                                                                                            && c.CampoAdicionalProduto.Where(ca => ca.cac_id == c.cac_id).FirstOrDefault() != null);

                        if (campoAdicional != null)
                        {

                            // A JSON null leaves valor as null.
                            string valor = null;

                            if (campo.Value != null)
                            {
                                //Se for do tipo data
                                if (campoAdicional.cac_tipocampo == 4)
                                {
                                    // For type 4 fields the value is parsed with DateTime.Parse
                                    // and then reformatted by DataHelpers.RetornaData. Text that
                                    // can't be parsed throws, and the catch below throws it again.
                                    valor = DataHelpers.RetornaData(DateTime.Parse(campo.Value.ToString()));
                                }
                                else
                                {
                                    valor = campo.Value.ToString();
                                }
                            }

                            //Se já tiver algum registro, atualiza o valor
                            ProdutoCampoAdicional produtoCampoAdicional = _produtoCampoAdicionalRepositorio.Buscar(cc => cc.pro_id == idProduto && cc.cac_id == campoAdicional.cac_id);

                            // An existing value is always overwritten, even with null or empty, so
                            // sending null clears a stored field.
                            if (produtoCampoAdicional != null)
                            {
                                produtoCampoAdicional.SetPca_valor(valor);
                                _produtoCampoAdicionalRepositorio.Editar(produtoCampoAdicional);
                            }
                            else if (!string.IsNullOrEmpty(valor))
                            {
                                // A new row is created only when there is a non-empty value, so
                                // empty input never adds a row.
                                produtoCampoAdicional = new ProdutoCampoAdicional(idProduto, campoAdicional.cac_id, valor);
                                _produtoCampoAdicionalRepositorio.Inserir(produtoCampoAdicional);
                            }

                            // Runs for every matched field, including one where nothing was
                            // inserted or changed.
                            _produtoCampoAdicionalRepositorio.Salvar();

                        }
                    }

                }

                #endregion
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region EDITAR NCM
        /// <summary>
        /// EditarNcm
        /// </summary>
        /// <param name="empresaId"></param>
        /// <param name="produtoId"></param>
        /// <param name="produtoDescricao"></param>
        /// <param name="origemId"></param>
        /// <param name="icmId"></param>
        /// <param name="ncmId"></param>
        /// <param name="unidadeId"></param>
        /// <param name="piscofinsId"></param>
        /// <param name="localId"></param>
        /// <returns></returns>
        public Produto EditarNcm(int empresaId, long produtoId, string produtoDescricao, string origemId, long? icmId, long? ncmId, string unidadeId, long? piscofinsId, long localId)
        {


            // Only the arguments that were supplied change the product. Null arguments leave the
            // current values as they are.
            ProdutoRepository _repositorio = new ProdutoRepository(new MelbeTroContext());
            Produto prod = _repositorio.BuscarPorId(produtoId);

            if (ncmId.HasValue)
            {
                prod.SetNcm_Id(ncmId);
            }

            if (produtoDescricao != null)
            {
                prod.SetPro_Descricao(produtoDescricao);
            }
            if (origemId != null)
            {
                prod.SetOrm_Id(origemId);
            }
            if (unidadeId != null)
            {
                prod.SetUmp_Id(unidadeId);
            }
            if (piscofinsId.HasValue)
            {
                prod.SetPis_Id(piscofinsId);
            }

            //Editar ICMS por UF
            if (icmId.HasValue)
            {
                // This service is created without a shared context, so the ICMS change is saved
                // through its own path apart from the product Commit below.
                IcmsUfProdutoAppService _icmsUfProduto = new IcmsUfProdutoAppService();

                // Builds the smallest payload the ICMS service needs: the icm_id wrapped in a
                // TributacaoIcms, and localId converted to int for loc_id.
                Domain.DTO.API.TributacaoIcms triicms = new Domain.DTO.API.TributacaoIcms();

                triicms.icm_id = (long)icmId;

                Domain.DTO.API.IcmsUfProduto icmsUfProdu = new Domain.DTO.API.IcmsUfProduto();

                icmsUfProdu.icm_id = triicms;

                icmsUfProdu.loc_id = (int)localId;

                _icmsUfProduto.Incluir(produtoId, icmsUfProdu);
            }


            // Applies the changes to the product and commits them on this method's own context.
            _repositorio.Editar(prod);
            _repositorio.Commit();

            return prod;
        }


        #endregion

        #region EXCLUIR
        /// <summary>
        /// Removes the product through the repository's Deletar. The instance must exist, because
        /// BuscarPorId's result is passed on without a check.
        /// </summary>
        public void Excluir(long idProduto)
        {
            ProdutoRepository _repositorio = new ProdutoRepository(new MelbeTroContext());
            Produto prod = _repositorio.BuscarPorId(idProduto);

            _repositorio.Deletar(prod);
            _repositorio.Commit();
        }


        #endregion

        #region EXCLUIR DEFINITIVAMENTE
        /// <summary>
        /// Hard-deletes the product and its dependent rows in one SQL batch, with pro_id as the
        /// only parameter, reused as {0} in every statement.
        /// </summary>
        public void ExcluirDefinitivamente(long pro_id)
        {

            List<object> _list = new List<object>();
            _list.Add(pro_id);

            // Child tables are cleared before Produto. The produto_modalidadegrade delete finds
            // its rows through ProdutoGrade, so it has to run before the ProdutoGrade delete.
            var vSql = " delete from ProdutoEstoque where pro_id in ({0});" +

                            " delete from ListaPrecoItem where pro_id = {0};" +

                            " delete from produto_modalidadegrade where prg_id in (select prg_id from ProdutoGrade where pro_id = {0});" +
                            " delete from ProdutoGrade where pro_id = {0};" +

                            " delete from IcmsUfProduto where pro_id = {0};" +

                            " delete from Produto where pro_id = {0};";

            ProdutoRepository repositorio = new ProdutoRepository(new MelbeTroContext());

            repositorio.ExecutarSql(vSql, _list);
            repositorio.Commit();
        }


        #endregion

        #region BUSCAR
        /// <summary>
        /// Filters on both company and id, so a product id that belongs to another company finds no
        /// match.
        /// </summary>
        public Produto Buscar(int codigoEmpresa, long idProduto)
        {
            ProdutoRepository _repositorio = new ProdutoRepository(new MelbeTroContext());
            return _repositorio.Buscar(p => p.emp_id == codigoEmpresa && p.pro_id == idProduto);
        }


        #endregion

        #region LISTAR ATIVOS
        /// <summary>
        /// Returns a query that has not run yet and still depends on the context created here.
        /// </summary>
        public IQueryable<Produto> ListarAtivos(int codigoEmpresa)
        {
            ProdutoRepository _repositorio = new ProdutoRepository(new MelbeTroContext());
            return _repositorio.Consultar(p => p.emp_id == codigoEmpresa && p.pro_ativo == true);
        }
        #endregion

        #region BUSCAR PRODUTO

        /// <summary>
        /// Matches any part of the description ignoring case (PostgreSQL ilike) and across all
        /// companies. For example, "cafe" becomes the pattern "%cafe%".
        /// </summary>
        public IEnumerable<Produto> BuscarProduto(string descricaoProduto)
        {
            RepositoryBase<Produto> _repositorio = new RepositoryBase<Produto>(new MelbeTroContext());
            List<object> _par = new List<object>();
            _par.Add("%" + descricaoProduto + "%");
            var vSql = " SELECT distinct * from Produto WHERE pro_descricao ilike {0}";

            return _repositorio.ComandoSql(vSql, _par);
        }


        #endregion

        #region VERIFICAR EAN

        /// <summary>
        /// Parameters are bound by position: {0} is the EAN, {1} the company and {2} the product
        /// id.
        /// </summary>
        public bool verificaEanExistente(string codigoEan, int codigoEmpresa, long? codigoProduto = null)
        {
            List<object> _vparam = new List<object>();
            _vparam.Add(codigoEan);
            _vparam.Add(codigoEmpresa);
            _vparam.Add(codigoProduto);

            RepositoryBase<ProdutoDTO> _vrepositorio = new RepositoryBase<ProdutoDTO>(new MelbeTroContext());
            // A barcode counts as taken if it is the product's own EAN or any of its grades' EANs
            // within the same company.
            var vsql = @"SELECT produto.pro_id, produto.pro_descricao
	                        FROM produto LEFT JOIN subgrupo ON(produto.sgp_id = subgrupo.sgp_id) 
	                        LEFT JOIN ProdutoGrade on (ProdutoGrade.pro_id = Produto.pro_id)
	                        WHERE produto.emp_id = {1} and  (produto.pro_ean = {0} or ProdutoGrade.prg_ean ={0})";
            // When editing, the product's own id is excluded so that it does not clash with
            // itself. For example, EAN 789 on product 5 with codigoProduto = 5 returns false
            // unless another product uses 789.
            if (codigoProduto != null)
            {
                vsql += " AND produto.pro_id <> {2}";
            }

            // Any row returned means the EAN is in use.
            if (_vrepositorio.ComandoSql(vsql, _vparam).Count() > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Finds a product by its own EAN or a grade EAN. The WHERE filters on ListaPreco columns,
        /// so only products with an item on an active principal price list are returned.
        /// </summary>
        public ProdutoDTO BuscarEan(string eanCodigo, int? codigoEmpresa = null)
        {

            List<object> _par = new List<object>();
            _par.Add(eanCodigo);
            RepositoryBase<ProdutoDTO> _vrepositorio = new RepositoryBase<ProdutoDTO>(new MelbeTroContext());
            var vsql = @"SELECT distinct (produto.pro_id), produto.pro_descricao, subgrupo.sgp_id, subgrupo.sgp_nome, grupo.gru_id, grupo.gru_nome, marca.mar_id, marca.mar_nome, tributacaopiscofins.pis_id,
                     tributacaopiscofins.pis_descricao, ncm.ncm_id, ncm.ncm_descricao, ncm.ncm_codigo, ncm.cip_saida, tipoprodutosped.tpi_id, tipoprodutosped.tpi_descricao,
                     unidademedida.ump_id, unidademedida.ump_descricao, servicolc116.csv_id, servicolc116.csv_descricao,
                     cstorigemmercadoria.orm_id, cstorigemmercadoria.orm_descricao, naturezareceitaefd.nat_id, naturezareceitaefd.nat_descricao, produto.pro_codigo, produto.pro_ean, produto.pro_codigoetiqueta,
                     produto.pro_referencia, produto.pro_modelo, produto.pro_produto, produto.pro_servico, produto.pro_materiaprima, produto.pro_usabalanca, produto.pro_ativo,
                     produto.pro_kitcomposicao, produto.pro_observacao, produto.pro_fci, produto.emp_id,Produto.pro_usagrade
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
                     LEFT JOIN grupo ON(grupo.gru_id = subgrupo.gru_id)
                     LEFT JOIN ListaPrecoItem ON(ListaPrecoItem.pro_id = produto.pro_id)
                     LEFT JOIN ListaPreco ON(ListaPreco.ltp_id = ListaPrecoItem.ltp_id)
	                 LEFT JOIN ProdutoGrade on (ProdutoGrade.pro_id = Produto.pro_id)
                     WHERE (produto.pro_ean = {0} or ProdutoGrade.prg_ean = {0})
                     AND ListaPreco.ltp_ativa = true AND ListaPreco.ltp_principal = true ";

            // The company id is an int and is added to the SQL as text instead of as a parameter.
            if (codigoEmpresa != null)
            {
                vsql += " AND produto.emp_id = " + codigoEmpresa.ToString();
            }

            var _rprodutos = _vrepositorio.ComandoSql(vsql, _par);

            if (_rprodutos.Count() == 0)
            {
                return null;
            }

            // Several rows can match, for example a product in more than one company when
            // codigoEmpresa is null. The first row is returned.
            return _rprodutos.First();

        }

        /// <summary>
        /// Looks up one code against several fields: a grade EAN, or the product's EAN, code,
        /// reference or label code, all within the company.
        /// </summary>
        public ProdutoGradeEanDTO BuscarProdutoGradePorEan(int codigoEmpresa, string ean)
        {
            RepositoryBase<ProdutoGradeEanDTO> rb = new RepositoryBase<ProdutoGradeEanDTO>(new MelbeTroContext());

            List<object> _par = new List<object>();
            _par.Add(codigoEmpresa);
            _par.Add(ean);
            // descricaoGrade joins the grade's modality names with ", ", or is empty when there
            // are none. lpi_valorvenda comes from the principal list through left joins and can be
            // null.
            var sql = @"SELECT distinct Produto.pro_id, Produto.pro_descricao, ListaPrecoItem.lpi_valorvenda, ProdutoGrade.prg_id, ProdutoGrade.prg_ean, ProdutoGrade.prg_valorvenda, 
                                coalesce((select STRING_AGG(ModalidadeGrade.mgp_descricao, ', ') from produto_modalidadegrade
                                inner join ModalidadeGrade on (ModalidadeGrade.mgp_id = produto_modalidadegrade.mgp_id)    
                                where (produto_modalidadegrade.prg_id = Produtograde.prg_id)), '') AS descricaoGrade
                                from Produto LEFT JOIN ProdutoGrade ON(ProdutoGrade.pro_id = Produto.pro_id) LEFT JOIN ListaPreco ON(ListaPreco.emp_id = Produto.emp_id and ListaPreco.ltp_principal = true) LEFT JOIN ListaPrecoItem ON(ListaPrecoItem.ltp_id = ListaPreco.ltp_id and ListaPrecoItem.pro_id = Produto.pro_id) where Produto.emp_id = {0} and (ProdutoGrade.prg_ean = {1} OR (Produto.pro_ean = {1} OR Produto.pro_codigo = {1} or Produto.pro_referencia = {1} or Produto.pro_codigoetiqueta = {1}))";

            var res = rb.ComandoSql(sql, _par);
            if (res.Count() == 0)
            {
                return null;
            }

            // A product-level match with several grades gives one row per grade, and only the
            // first row is returned.
            return res.First();

        }

        #endregion BUSCAR EAN
        #region PESQUISA PRODUTO
        
        /// <summary>
        /// Searches active products of one company. The text is matched as a substring of the
        /// product code (converted to text), of the EAN ignoring case, or of the description
        /// ignoring case.
        /// </summary>
        public IEnumerable<Produto> PesquisaProdutoEmpresa(int codigoEmpresa, string prod)
    {
        List<object> par = new List<object>();
        par.Add(codigoEmpresa);
        par.Add("%" + prod + "%");

        RepositoryBase<Produto> _repositorio = new RepositoryBase<Produto>(new MelbeTroContext());
        var sql = " SELECT distinct * from Produto WHERE emp_id = {0} AND pro_ativo = true AND (cast(pro_codigo as text) like {1} OR pro_ean ilike {1} OR pro_descricao ilike {1} )";

        return _repositorio.ComandoSql(sql, par);
    }

        #endregion

        #region BUSCAR PRECO PRODUTO
        /// <summary>
        /// Calls the four-argument overload and passes null as the fourth argument.
        /// </summary>
        public decimal BuscarPrecoProduto(int codigoEmpresa, long codigoLocal, long codigoProduto)
        {
            return BuscarPrecoProduto(codigoEmpresa, codigoLocal, codigoProduto, null);
        }
        #endregion

    }

}
