/*
 * Creates and edits products for a company, writing the product row and then its dependent
 * records: per-state ICMS data, price list items, an automatic stock entry, grade rows and
 * additional fields. Each method opens one UnitOfWork and builds every repository and app service
 * over the same unidade.contexto, so all these writes are committed or rolled back together.
 * Product images go through a MongoDB repository outside that transaction and are written only
 * after Commit. The two Incluir overloads differ by input type, and only the ProdutoDTO one
 * handles grades, additional fields and images.
 */
using System;
using System.Collections.Generic;

using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.DTO.API;
using Produto = MelbeTro.Domain.Entities.Produto;
using ListaPreco = MelbeTro.Domain.Entities.ListaPreco;

using System.Linq.Expressions;
namespace MelbeTro.Application
{
    public partial class ProdutoAppService : EntidadeDownloadAppService, Domain.Interfaces.Application.IProdutoAppService
    {

        /// <summary>
        /// Inserts a new product from a ProdutoDTO and returns the same DTO with pro_id, pro_codigo
        /// and the saved grades filled in. prd.orm, prd.tpi, prd.ump, prd.cen and prd.icmsUf are
        /// dereferenced directly and prd.produtoGrade is iterated without a null check, so callers
        /// must send all of them, with at least an empty grade list.
        /// </summary>
        public ProdutoDTO Incluir(int codigoEmpresa, long codigoLocal, ProdutoDTO prd)
        {
            // The unit owns the shared context for every step below, and leaving the using block
            // disposes it whether the method returns or throws.
            using (UnitOfWork unidade = new UnitOfWork())
            {
                try
                {
                    // These services are built over unidade.contexto rather than their own
                    // contexts so their inserts join this transaction and are undone by the
                    // Rollback below.
                    ProdutoGradeAppService prodG = new ProdutoGradeAppService(unidade.contexto);
                    ListaPrecoItemAppService listaPrecoItemAppService = new ListaPrecoItemAppService(unidade.contexto);
                    ProdutoRepository produtoRepository = new ProdutoRepository(unidade.contexto);

                    /*-Gera o código do produto.-*/
                    long codProduto = GerarCodigoProdutoEmpresa(codigoEmpresa);

                    // The constructor reads .Value on this nullable flag, which would throw on
                    // null, so a missing value defaults to false first.
                    if (!prd.pro_escalanaorelevante.HasValue)
                        prd.pro_escalanaorelevante = false;

                    // The product code comes from GerarCodigoProdutoEmpresa instead of the DTO, a
                    // new product is always created active and not imported, and esc_id is left
                    // null.
                    Produto pd = new Produto(
                        codigoEmpresa, //int codigoEmpresa,
                        prd.sgp_id, //long? sgp_id,
                        prd.gru_id, //long? gru_id,
                        prd.mar_id, //long? mar_id,
                        prd.orm.orm_id, //string orm_id,
                        prd.tpi.tpi_id, //string tpi_id,
                        prd.ump.ump_id, //string ump_id,
                        prd.csv_id, //int? csv_id,
                        prd.ncm_id, //long? ncm_id,
                        prd.pis_id, //long? pis_id,
                        null, //string esc_id,
                        codProduto, //long pro_codigo,
                        prd.pro_ean, //string pro_ean,
                        prd.pro_codigoetiqueta, //string pro_codigoetiqueta,
                        prd.pro_descricao, //string pro_descricao,
                        prd.pro_referencia, //string pro_referencia,
                        prd.pro_modelo, //string pro_modelo,
                        prd.pro_produto, //bool pro_produto,
                        prd.pro_servico, //bool pro_servico,
                        prd.pro_materiaprima, //bool pro_materiaprima,
                        true, //bool pro_ativo,
                        prd.pro_observacao, //string pro_observacao,
                        prd.pro_fci, //string pro_fci,
                        prd.pro_kitcomposicao, //bool ProdutoKitComposicao
                        prd.cen.cen_id, //int? cen_id,
                        prd.pro_usabalanca, //bool ProdutoUsaBalanca)
                        false, //bool Importado,
                        prd.pro_eaninvalido, //bool ProdutoEAN_Invalido,
                        prd.pro_escalanaorelevante.Value, //bool ProdutoEscalaRelevante,
                        prd.pro_cnpjfabricante, //string ProdutoCNPJFabricante
                        prd.pro_markup, //decimal? ProdutoMarkup
                        null,
                        prd.pro_fabricacaopropria
                        );


                    // The product is saved before any dependent record because the ICMS data,
                    // price items, stock entry and grades below all reference pd.pro_id.
                    produtoRepository.Inserir(pd);
                    produtoRepository.Salvar();

                    // Writes the stored id and generated code back into the DTO so the caller
                    // receives them in the returned object.
                    prd.pro_id = (int)pd.pro_id;
                    prd.pro_codigo = pd.pro_codigo;

                    // ICMS-per-state data is inserted only when an icm_id was supplied; an empty
                    // icmsUf object is skipped.
                    if (prd.icmsUf.icm_id != null)
                        new IcmsUfProdutoAppService(unidade.contexto).Incluir(pd.pro_id, prd.icmsUf);

                    // Looks up the company's main price list without checking ltp_ativa, and when
                    // none exists the product simply gets no main-list price here, whereas Editar
                    // creates a default list.
                    ListaPreco listaPrincipal = new RepositoryBase<ListaPreco>(unidade.contexto).Buscar(x => x.ltp_principal == true && x.emp_id == codigoEmpresa);
                    /*-Insere o Produto na lista de preço*/
                    if (listaPrincipal != null)
                        listaPrecoItemAppService.Incluir(listaPrincipal.ltp_id, pd.pro_id, null, prd.lpi_valorvenda, null, false);

                    // Items for further lists keep their own price, commission percent and
                    // no-commission flag, while the main-list item above gets a null commission
                    // and false.
                    if (prd.listaPreco != null)
                        foreach (Domain.DTO.API.ListaPreco item in prd.listaPreco)
                        {
                            listaPrecoItemAppService.Incluir(item.ltp_id, pd.pro_id, null, item.lpi_valorvenda, item.lpi_perccomissao, item.lpi_naocalculacomissao);
                        }

                    /*-Lançamento de Entrada de Estoque-*/
                    if (prd.estoque != null)
                    {
                        /*-Registro de Entrada de Mercadoria no Estoque-*/
                        EstoqueAppService estoqueAppService = new EstoqueAppService(unidade.contexto);
                        // The initial stock entry records pre_qtde at the local, with
                        // pre_custoultimacompra passed in both cost positions and a description
                        // naming the product code, description and id.
                        estoqueAppService.IncluirRegistroEntrada(
                            codigoLocal, pd.pro_id, prd.estoque.pre_qtde, null, null, 0,
                            null, prd.estoque.pre_custoultimacompra, null, null, null, null, prd.estoque.pre_custoultimacompra,
                            "Registro Gerado Automaticamente, Cadastro de Produto: " + pd.pro_codigo.ToString() + " - " + pd.pro_descricao + " (pro_id: " + pd.pro_id + ")", false);
                    }
                    // Fim - Gera registro de estoque.

                    List<ProdutoGradeDTO> novoProdutoGrade = new List<ProdutoGradeDTO>();
                    // Each grade is inserted under the new product and the returned DTO replaces
                    // the input one, so the response carries the grades as saved.
                    foreach(ProdutoGradeDTO item in prd.produtoGrade)
                    {
                         novoProdutoGrade.Add(prodG.Incluir(codigoEmpresa, codigoLocal, pd.pro_id, item));
                    }
                    prd.produtoGrade = novoProdutoGrade;
                    // A separate ProdutoAppService over the same context saves the additional
                    // fields, keeping them inside this transaction.
                    new ProdutoAppService(unidade.contexto).SalvarDadosCamposAdicionaisProduto(codigoEmpresa, pd.pro_id,prd);
                    // Images are stored only after the commit, so a failure in any earlier step
                    // never leaves images for a product that was rolled back.
                    unidade.Commit();
                    this.IncluirImagens(codigoEmpresa, pd.pro_id, null, prd.imagens);
                    return prd;

                }
                catch (Exception E)
                {
                    // Any failure rolls back every write made through the shared context, then the
                    // exception is rethrown to the caller.
                    unidade.Rollback();
                    throw E;
                }
            }
        }

        /// <summary>
        /// Updates an existing product identified by prd.pro_id and synchronizes its price items,
        /// stock cost, grades, additional fields and images. Unlike Incluir, pro_ativo is taken
        /// from the DTO, the stored product code is kept, and prd.listaPreco must be non-null
        /// because its Count is read.
        /// </summary>
        public ProdutoDTO Editar(int codigoEmpresa, long codigoLocal, ProdutoDTO prd)
        {
            using (UnitOfWork unidade = new UnitOfWork())
            {
                try
                {
                    ProdutoGradeAppService prodG = new ProdutoGradeAppService(unidade.contexto);
                    ProdutoRepository produtoRepository = new ProdutoRepository(unidade.contexto);

                    // The product must already exist, since every setter below is called on the
                    // loaded entity without a null check.
                    Produto prod = produtoRepository.BuscarPorId(prd.pro_id); 
                    prod.SetSgp_Id(prd.sgp_id);
                    prod.SetGru_Id(prd.gru_id);
                    prod.SetMar_Id(prd.mar_id);

                    prod.SetOrm_Id(prd.orm.orm_id);
                    prod.SetTpi_Id(prd.tpi.tpi_id);
                    prod.SetUmp_Id(prd.ump.ump_id);

                    prod.SetCsv_Id(prd.csv_id);
                    prod.SetNcm_Id(prd.ncm_id);
                    // Passes pis_id through as a nullable long, null staying null.
                    prod.SetPis_Id(prd.pis_id != null ? (long?)prd.pis_id : null);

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
                    // Same defaulting as in Incluir, because .Value is read on the next line.
                    if (!prd.pro_escalanaorelevante.HasValue)
                        prd.pro_escalanaorelevante = false;
                    prod.SetPro_EscalaNaoRelevante(prd.pro_escalanaorelevante.Value);
                    prod.SetPro_CnpjFabricante(prd.pro_cnpjfabricante);
                    prod.SetPro_Markup(prd.pro_markup);
                    prod.SetPro_FabricacaoPropria(prd.pro_fabricacaopropria);

                    // Saved before the dependents so they see the updated product.
                    produtoRepository.Editar(prod);
                    produtoRepository.Salvar();
                    prd.pro_id = (int)prod.pro_id;
                    prd.pro_codigo = prod.pro_codigo;

                    // On edit the ICMS data is always passed on, even when icm_id is null, unlike
                    // the check in Incluir.
                    new IcmsUfProdutoAppService(unidade.contexto).Incluir((int)prod.pro_id, prd.icmsUf);

                    /*-Salva as informações da Lista-*/
                    ListaPrecoItemAppService listaPrecoItemAppService = new ListaPrecoItemAppService(unidade.contexto);
                    // An item with a null lpi_id is new and inserted for this product; otherwise
                    // the existing item is updated by its id.
                    if (prd.listaPreco.Count > 0)
                    {
                        foreach (Domain.DTO.API.ListaPreco item in prd.listaPreco)
                        {
                            if (item.lpi_id == null)
                                /*-Insere o produto na lista-*/
                                listaPrecoItemAppService.Incluir(item.ltp_id, prd.pro_id, null, item.lpi_valorvenda, item.lpi_perccomissao, item.lpi_naocalculacomissao);
                            else
                                listaPrecoItemAppService.Editar((long)item.lpi_id, item.lpi_valorvenda, item.lpi_perccomissao, item.lpi_naocalculacomissao);
                        }
                    }
                    /*-Verifica se existe lista de preço, vender o produto-*/
                    RepositoryBase<ListaPreco> listaPrecoRepository = new RepositoryBase<ListaPreco>(unidade.contexto);
                    // Unlike Incluir, the main list must also be active, so an inactive main list
                    // is not matched and the else branch creates a new default list.
                    ListaPreco listaPadrao = listaPrecoRepository.Buscar(x => x.ltp_principal == true && x.emp_id == codigoEmpresa && x.ltp_ativa == true);

                    if (listaPadrao != null)
                    {
                        RepositoryBase<ListaPrecoItem> listaPrItRep = new RepositoryBase<ListaPrecoItem>(unidade.contexto);
                        // Only the product-level item, with prg_id null, is wanted here; items
                        // tied to a grade are left untouched.
                        ListaPrecoItem listaItem = listaPrItRep.Buscar(li => li.ltp_id == listaPadrao.ltp_id && li.pro_id == prod.pro_id && li.prg_id == null);

                        // When the item exists only its price changes, and its current commission
                        // percent and no-commission flag are passed back unchanged.
                        if (listaItem != null)
                            listaPrecoItemAppService.Editar(listaItem.lpi_id, prd.lpi_valorvenda, listaItem.lpi_perccomissao, listaItem.lpi_naocalculacomissao);
                        else
                        {
                            long codigoListaPadrao = listaPadrao.ltp_id;
                            listaPrecoItemAppService.Incluir(codigoListaPadrao, prod.pro_id, null, prd.lpi_valorvenda, null, false);
                        }
                    }
                    else
                    {
                        // Creates the company's default price list dated today and saves it first
                        // so listaInserir.ltp_id is available for the item insert below.
                        ListaPrecoRepository listaPrecoRepositoryInclusao = new ListaPrecoRepository(unidade.contexto);
                        ListaPreco listaInserir = new ListaPreco(codigoEmpresa, null, "LISTA DE PREÇO PADRÃO", DateTime.Today.ToLocalTime(), null, true, true, true);
                        listaPrecoRepositoryInclusao.Inserir(listaInserir);
                        listaPrecoRepositoryInclusao.Salvar();
                        listaPrecoItemAppService.Incluir(listaInserir.ltp_id, prod.pro_id, null, prd.lpi_valorvenda, null, false);
                    }

                    // Current images are read before the commit, and they are deleted only after
                    // it succeeds and before the DTO's images are added, so a stored image set is
                    // replaced as a whole.
                    MongoDbRepository<ProdutoImagem> repositoryMongo = new MongoDbRepository<ProdutoImagem>();
                    IList<ProdutoImagem> listaImagemProduto = repositoryMongo.BuscarPor(i => i.pro_id == prod.pro_id);

                    EstoqueAppService estoqueAppService = new EstoqueAppService(unidade.contexto);
                    
                    if (prd.estoque != null)
                    {
                        // A stock entry is made only when the last purchase cost differs from the
                        // stored one. For example, stored 10.00 and DTO 12.50 records an entry of
                        // pre_qtde at 12.50, while equal costs record nothing even if the quantity
                        // changed.
                        if(estoqueAppService.BuscaCustosProduto(prod.pro_id,codigoLocal, null).pre_custoultimacompra != prd.estoque.pre_custoultimacompra)
                        estoqueAppService.IncluirRegistroEntrada(
                            codigoLocal, prod.pro_id, prd.estoque.pre_qtde, null, null, 0,
                            null, prd.estoque.pre_custoultimacompra, null, null, null, null, prd.estoque.pre_custoultimacompra,
                            "Registro Gerado Automaticamente, Alteração de Cadastro de Produto: " + prod.pro_codigo.ToString() + " - " + prod.pro_descricao + " (pro_id: " + prod.pro_id + ")", false);
                    }

                    // Grades without prg_id are inserted and the rest edited; grades absent from
                    // the DTO are not removed, and prd.produtoGrade is returned as sent.
                    foreach (Domain.DTO.API.ProdutoGradeDTO item in prd.produtoGrade)
                    {
                        if(item.prg_id == null)
                            prodG.Incluir(codigoEmpresa, codigoLocal, prod.pro_id, item);
                        else
                            prodG.Editar(codigoEmpresa, codigoLocal, prod.pro_id, item);
                    }

                    // Additional fields are saved through the shared context so they commit with
                    // the rest.
                    new ProdutoAppService(unidade.contexto).SalvarDadosCamposAdicionaisProduto(codigoEmpresa, prod.pro_id, prd);
                    unidade.Commit();
                    // These deletions and IncluirImagens run after Commit, so they are outside the
                    // database transaction.
                    foreach (ProdutoImagem imagem in listaImagemProduto)
                    {
                        repositoryMongo.Excluir(imagem);
                    }
                    IncluirImagens(codigoEmpresa, prod.pro_id, null, prd.imagens);
                    return prd;
                }
                catch (Exception E)
                {
                    // Rolls back all context writes from this edit before rethrowing.
                    unidade.Rollback();
                    throw E;
                }
            }
        }

        /// <summary>
        /// Inserts a product from the API Produto type and returns the entity rather than the DTO.
        /// It handles ICMS, price lists and stock like the ProdutoDTO overload, but saves no
        /// grades, additional fields or images.
        /// </summary>
        public Produto Incluir(int codigoEmpresa, long codigoLocal, Domain.DTO.API.Produto prd)
        {
            using (UnitOfWork unidade = new UnitOfWork())
            {
                try
                {
                    // The repository shares unidade.contexto so the product and its dependents
                    // commit together.
                    var repositoryProduto = new ProdutoRepository(unidade.contexto);

                    /*-Gera o código do produto.-*/
                    long codProduto = GerarCodigoProdutoEmpresa(codigoEmpresa);

                    // Defaulted to false because the constructor below reads .Value.
                    if (!prd.pro_escalanaorelevante.HasValue)
                        prd.pro_escalanaorelevante = false;

                    // As in the other overload, the code is generated, the product starts active
                    // and not imported, and esc_id is null.
                    Produto pd = new Produto(
                        codigoEmpresa, //int codigoEmpresa,
                        prd.sgp_id, //long? sgp_id,
                        prd.gru_id, //long? gru_id,
                        prd.mar_id, //long? mar_id,
                        prd.orm.orm_id, //string orm_id,
                        prd.tpi.tpi_id, //string tpi_id,
                        prd.ump.ump_id, //string ump_id,
                        prd.csv_id, //int? csv_id,
                        prd.ncm_id, //long? ncm_id,
                        prd.pis_id, //long? pis_id,
                        null, //string esc_id,
                        codProduto, //long pro_codigo,
                        prd.pro_ean, //string pro_ean,
                        prd.pro_codigoetiqueta, //string pro_codigoetiqueta,
                        prd.pro_descricao, //string pro_descricao,
                        prd.pro_referencia, //string pro_referencia,
                        prd.pro_modelo, //string pro_modelo,
                        prd.pro_produto, //bool pro_produto,
                        prd.pro_servico, //bool pro_servico,
                        prd.pro_materiaprima, //bool pro_materiaprima,
                        true, //bool pro_ativo,
                        prd.pro_observacao, //string pro_observacao,
                        prd.pro_fci, //string pro_fci,
                        prd.pro_kitcomposicao, //bool ProdutoKitComposicao
                        prd.cen.cen_id, //int? cen_id,
                        prd.pro_usabalanca, //bool ProdutoUsaBalanca) ,
                        false, //bool Importado,
                        prd.pro_eaninvalido, //bool ProdutoEAN_Invalido,
                        prd.pro_escalanaorelevante.Value, //bool ProdutoEscalaRelevante,
                        prd.pro_cnpjfabricante, //string ProdutoCNPJFabricante
                        prd.pro_markup, //decimal? ProdutoMarkup
                        null,
                        prd.pro_fabricacaopropria
                        );


                    // Saved first so pd.pro_id exists for the ICMS, price and stock records below.
                    repositoryProduto.Inserir(pd);
                    repositoryProduto.Salvar();


                    // ICMS data is added only when icm_id is set.
                    if (prd.icmsUf.icm_id != null)
                        new IcmsUfProdutoAppService(unidade.contexto).Incluir(pd.pro_id, prd.icmsUf);

                    // Built over the shared context so price items roll back with the product.
                    ListaPrecoItemAppService listaPrecoItemAppService = new ListaPrecoItemAppService(unidade.contexto);

                    /*-Insere o Produto na lista de preço*/
                    if (prd.lpi_valorvenda > 0)
                    {
                        // Reached only for a positive sale price, so a price of 0 creates no
                        // main-list item. The active flag is not checked here, and a missing main
                        // list is simply skipped.
                        ListaPreco listaPadrao = new RepositoryBase<ListaPreco>(unidade.contexto).Buscar(x => x.ltp_principal == true && x.emp_id == codigoEmpresa);

                        if (listaPadrao != null)
                        {
                            // The item is written for the product as a whole, with a null grade,
                            // null commission and false no-commission flag.
                            long codigoListaPadrao = listaPadrao.ltp_id;
                            listaPrecoItemAppService.Incluir(codigoListaPadrao, pd.pro_id, null, prd.lpi_valorvenda, null, false);
                        }
                    }

                    // Each further list keeps its own price and commission values, and the loop is
                    // skipped when prd.listaPreco is null.
                    if (prd.listaPreco != null)
                        foreach (Domain.DTO.API.ListaPreco item in prd.listaPreco)
                        {
                            listaPrecoItemAppService.Incluir(item.ltp_id, pd.pro_id, null, item.lpi_valorvenda, item.lpi_perccomissao, item.lpi_naocalculacomissao);
                        }

                    /*-Lançamento de Entrada de Estoque-*/
                    if (prd.estoque != null)
                    {
                        /*-Registro de Entrada de Mercadoria no Estoque-*/
                        EstoqueAppService estoqueAppService = new EstoqueAppService(unidade.contexto);
                        // Same stock entry as the ProdutoDTO overload, except that the last
                        // argument is true here rather than false.
                        estoqueAppService.IncluirRegistroEntrada(
                            codigoLocal, pd.pro_id, prd.estoque.pre_qtde, null, null, 0,
                            null, prd.estoque.pre_custoultimacompra, null, null, null, null, prd.estoque.pre_custoultimacompra,
                            "Registro Gerado Automaticamente, Cadastro de Produto: " + pd.pro_codigo.ToString() + " - " + pd.pro_descricao + " (pro_id: " + pd.pro_id + ")", true);
                    }
                    // Fim - Gera registro de estoque.

                    unidade.Commit();
                    // The returned entity carries the id and generated code set during the save.
                    return pd;

                }
                catch (Exception E)
                {
                    // Undoes every write made in this unit before rethrowing.
                    unidade.Rollback();
                    throw E;
                }
            }
        }

    }
}
