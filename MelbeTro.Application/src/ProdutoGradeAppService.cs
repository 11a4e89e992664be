/*
 * Manages the variants (grades) of a product: creating, editing, deleting, switching them on or
 * off, listing them with prices, costs and stock, and exporting them for sync download. Every
 * create or edit also marks the parent product as using variants, clears its EAN, and creates or
 * updates the variant's item in the company's principal active price list; creating also posts an
 * initial stock entry. The DTO overloads of Incluir and Editar work on the shared _contexto and
 * save step by step. The dynamic overloads run inside a UnitOfWork that commits once at the end or
 * rolls back. Reads and the other methods open their own fresh contexts.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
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
    /// <summary>
    /// Application service for product variants; it inherits EntidadeDownloadAppService and
    /// overrides DownloadDados to feed the sync download with variant rows.
    /// </summary>
    public class ProdutoGradeAppService : EntidadeDownloadAppService, IProdutoGradeAppService
    {
        /// <summary>
        /// Shared context, used only by the DTO-based Incluir and Editar; every other method builds
        /// its own MelbeTroContext, so this one does not track their changes.
        /// </summary>
        MelbeTroContext _contexto;

        /// <summary>
        /// A null argument creates a new context, so the service works standalone; passing a
        /// context lets a caller combine these writes with its own.
        /// </summary>
        public ProdutoGradeAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto != null ? contexto : new MelbeTroContext();
        }

        /// <summary>
        /// Deletes one variant and commits that right away, then checks whether its product still
        /// has any variant; if none is left, the product's UsaGrade flag is turned off in a second,
        /// separate commit.
        /// </summary>
        public void Excluir(long codigoGrade)
        {
            var repProdutoGrade = new ProdutoGradeRepository(new MelbeTroContext());
            var produtoGrade = repProdutoGrade.BuscarPorId(codigoGrade);
            repProdutoGrade.Deletar(produtoGrade);
            repProdutoGrade.Commit();

            // This count runs after the delete is committed, so the deleted row is no longer
            // counted; produtoGrade is still read here only for its pro_id.
            if (repProdutoGrade.Consultar(g => g.pro_id == produtoGrade.pro_id).ToList().Count == 0)
            {
                // A new context is used for the product, independent of the one that deleted the
                // variant.
                var repProduto = new ProdutoRepository(new MelbeTroContext());
                var produto = repProduto.BuscarPorId(produtoGrade.pro_id);
                produto.SetPro_UsaGrade(false);
                repProduto.Editar(produto);
                repProduto.Commit();
            }
        }

        /// <summary>
        /// Sets prg_ativa to the given status and commits; the parent product is left unchanged
        /// even when its last active variant is switched off.
        /// </summary>
        public void AtivarInativar(long codigoGrade, bool status)
        {
            var repProdutoGrade = new ProdutoGradeRepository(new MelbeTroContext());
            var produtoGrade = repProdutoGrade.BuscarPorId(codigoGrade);
            produtoGrade.prg_ativa = status;
            repProdutoGrade.Editar(produtoGrade);
            repProdutoGrade.Commit();

        }

        /// <summary>
        /// Returns true only when the product has no active variant, and in that case it first
        /// inactivates the product through ProdutoAppService; false means at least one active
        /// variant exists.
        /// </summary>
        public bool VerificarProdutoPossuiGradeAtiva(long idProduto)
        {
            bool retorno = false;
            var gradesDoProduto = new RepositoryBase<ProdutoGradeDTO>(new MelbeTroContext());

            // Selects the active variant rows of the product; idProduto is a long written straight
            // into the SQL text.
            string sqlProdutoGradeAtiva = string.Format(@"select produtograde.prg_id, produtograde.prg_ativa
                    from produto
                    inner join produtograde on(produtograde.pro_id = produto.pro_id)
                    where produto.pro_id = {0} and produtograde.prg_ativa = true", idProduto);

            // Zero rows means no active variant is left, which is the only case that inactivates
            // the product.
            if (gradesDoProduto.ComandoSql(sqlProdutoGradeAtiva).ToList().Count <= 0)
            {
                ProdutoAppService service = new ProdutoAppService(new MelbeTroContext());
                service.InativarProduto(idProduto);
                retorno = true;
            }
            return retorno;
        }

        /// <summary>
        /// Creates a variant from the API DTO: inserts it with its modalities, adds a price-list
        /// item, flags the product, posts a stock entry and stores images. It returns the same DTO,
        /// now filled with prg_id, defaulted values and a built description.
        /// </summary>
        public Domain.DTO.API.ProdutoGradeDTO Incluir(int codigoEmpresa, long codigoLocal, long codigoProduto, Domain.DTO.API.ProdutoGradeDTO grade)
        {
            try
            {
                var repProduto = new ProdutoAppService(_contexto);
                var repProdutoGrade = new ProdutoGradeRepository(_contexto);

                var produtoGrade = new ProdutoGrade(codigoProduto, grade.prg_ean, grade.prg_codigoetiqueta, null, true, grade.prg_markup);

                // Modalities are attached to the new entity before insertion, so they are saved
                // with the variant.
                produtoGrade.ModalidadesGrades = new List<ModalidadeGrade>();

                var repModalidadeGrade = new ModalidadeGradeRepository(_contexto);
                // Only modalities found for this company are attached; unknown mgp_id values are
                // skipped. Names are joined with spaces, e.g. "" + "Azul" gives "Azul", then "Azul
                // M".
                foreach (var modalidade in grade.modalidadeGrade)
                {
                    var modalidadeGrade = repModalidadeGrade.Buscar(m => m.emp_id == codigoEmpresa && m.mgp_id == modalidade.mgp_id);

                    if (modalidadeGrade != null)
                    {
                        if (grade.descricaoGrade != "")
                        {
                            grade.descricaoGrade += " ";
                        }
                        grade.descricaoGrade += modalidadeGrade.mgp_descricao;
                        produtoGrade.ModalidadesGrades.Add(modalidadeGrade);
                    }
                }

                // Saved before the price, stock and image steps, because they all use
                // produtoGrade.prg_id read after this save.
                repProdutoGrade.Inserir(produtoGrade);
                repProdutoGrade.Salvar();

                grade.prg_id = produtoGrade.prg_id;

                // A missing sale price becomes 0, so Value below never sees null.
                grade.prg_valorvenda = grade.prg_valorvenda.HasValue ? grade.prg_valorvenda : 0;

                // Only the principal, active list of this company gets a price item; if there is
                // none, no price is recorded and the method goes on.
                var listaPadrao = new RepositoryBase<ListaPreco>(this._contexto).Buscar(l => l.ltp_principal == true && l.emp_id == codigoEmpresa && l.ltp_ativa == true);

                if (listaPadrao != null)
                {
                    new ListaPrecoItemAppService(this._contexto).Incluir(listaPadrao.ltp_id, codigoProduto, produtoGrade.prg_id, grade.prg_valorvenda.Value, null, false);
                }

                // The product is flagged as using variants, and its own EAN is cleared while each
                // variant keeps its own prg_ean.
                var repProd = new ProdutoRepository(_contexto);
                var produto = repProd.BuscarPorId(codigoProduto);
                produto.SetPro_UsaGrade(true);
                produto.SetPro_Ean(null);
                repProd.Editar(produto);
                repProd.Salvar();

                // A missing quantity becomes 0, so the stock entry is always posted, possibly with
                // zero quantity.
                grade.pre_qtde = grade.pre_qtde != null ? grade.pre_qtde : 0;

                var svcEstoque = new EstoqueAppService(_contexto);
                // The initial stock entry is tied to the new variant id and carries the last
                // purchase cost twice plus a text naming product code, description, pro_id,
                // variant and EAN; its last argument is false here and true in the dynamic
                // overload.
                svcEstoque.IncluirRegistroEntrada(codigoLocal, produto.pro_id, grade.pre_qtde.Value, null, null, 0, null, grade.pre_custoultimacompra, null, null, null, produtoGrade.prg_id, grade.pre_custoultimacompra, string.Format("Registro Gerado Automaticamente, Cadastro de Produto: " +
                                                            "{0} - {1} (pro_id: {2}) - Grade: {3} - EAN Grade: {4}", produto.pro_codigo.ToString(), produto.pro_descricao, produto.pro_id, produtoGrade.prg_id, produtoGrade.prg_ean), false);

                // Images are attached to this variant through ProdutoAppService, using the id
                // copied into grade.prg_id.
                repProduto.IncluirImagens(codigoEmpresa, produto.pro_id, grade.prg_id, grade.imagens);

                return grade;
            }
            catch (Exception ex)
            {
                throw ex;
            }            

        }


        /// <summary>
        /// Creates a variant from a dynamic object that must expose ean, etiqueta, prg_markup,
        /// atributos (each with mgp_id), valorVenda, pre_qtde and pre_custoultimacompra. Unlike the
        /// DTO overload, it builds no description and stores no images, and everything runs under
        /// one UnitOfWork.
        /// </summary>
        public ProdutoGrade Incluir(int codigoEmpresa, long codigoLocal, long codigoProduto, dynamic grade)
        {
            // All repositories below share uow.contexto, so the final Commit or the Rollback in
            // the catch applies to every step together.
            using (UnitOfWork uow = new UnitOfWork())
            {
                try
                {
                    var repProdutoGrade = new ProdutoGradeRepository(uow.contexto);
                    var produtoGrade = new ProdutoGrade(codigoProduto, (string)grade.ean, (string)grade.etiqueta, null, true, (decimal?)grade.prg_markup);

                    produtoGrade.ModalidadesGrades = new List<ModalidadeGrade>();

                    var repModalidadeGrade = new ModalidadeGradeRepository(uow.contexto);
                    // Each attribute id is cast to long before the lookup; attributes not found
                    // for this company are skipped.
                    foreach (var atributo in grade.atributos)
                    {
                        var modalidadeId = (long)atributo.mgp_id;
                        var modalidadeGrade = repModalidadeGrade.Buscar(m => m.emp_id == codigoEmpresa && m.mgp_id == modalidadeId);

                        if (modalidadeGrade != null)
                        {
                            produtoGrade.ModalidadesGrades.Add(modalidadeGrade);
                        }
                    }

                    repProdutoGrade.Inserir(produtoGrade);
                    repProdutoGrade.Salvar();

                    // The dynamic value is converted to decimal?, and a missing price becomes 0
                    // for the price-list item.
                    decimal? valorVenda = grade.valorVenda;
                    if (!valorVenda.HasValue)
                        valorVenda = 0;

                    var listaPadrao = new RepositoryBase<ListaPreco>(uow.contexto).Buscar(l => l.ltp_principal == true && l.emp_id == codigoEmpresa && l.ltp_ativa == true);

                    if (listaPadrao != null)
                    {
                        new ListaPrecoItemAppService(uow.contexto).Incluir(listaPadrao.ltp_id, codigoProduto, produtoGrade.prg_id, valorVenda.Value, null, false);
                    }

                    var repProdutoReg = new ProdutoRepository(uow.contexto);
                    var produto = repProdutoReg.BuscarPorId(codigoProduto);
                    produto.SetPro_UsaGrade(true);
                    produto.SetPro_Ean(null);
                    repProdutoReg.Editar(produto);
                    repProdutoReg.Salvar();

                    // A missing quantity becomes 0, as in the DTO overload.
                    decimal? quantidade = grade.pre_qtde;
                    if (!quantidade.HasValue)
                        quantidade = 0;

                    var svcEstoque = new EstoqueAppService(uow.contexto);
                    svcEstoque.IncluirRegistroEntrada(codigoLocal, produto.pro_id, quantidade.Value, null, null, 0, null, (decimal?)grade.pre_custoultimacompra, null, null, null, produtoGrade.prg_id, (decimal?)grade.pre_custoultimacompra, string.Format("Registro Gerado Automaticamente, Cadastro de Produto: " +
                                                            "{0} - {1} (pro_id: {2}) - Grade: {3} - EAN Grade: {4}", produto.pro_codigo.ToString(), produto.pro_descricao, produto.pro_id, produtoGrade.prg_id, produtoGrade.prg_ean), true);

                    // Commit happens only after price, product flag and stock entry all succeed.
                    uow.Commit();

                    // Returns the entity itself, not a DTO; its prg_id is the one read after
                    // Salvar.
                    return produtoGrade;
                }
                catch (Exception ex)
                {
                    // Any exception rolls back the unit of work before it is rethrown.
                    uow.Rollback();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Updates a variant from the API DTO: EAN, label code and markup, an optional manual cost
        /// record, the product flags, the price-list item and the images. Modality links are not
        /// changed; they are only read to build descricaoGrade.
        /// </summary>
        public Domain.DTO.API.ProdutoGradeDTO Editar(int codigoEmpresa, long codigoLocal, long codigoProduto, Domain.DTO.API.ProdutoGradeDTO grade)
        {
            try
            {
                var repProduto = new ProdutoAppService(_contexto);
                var repProdutoGrade = new ProdutoGradeRepository(_contexto);
                var repModalidadeGrade = new ModalidadeGradeRepository(_contexto);

                // The variant is loaded by the DTO's prg_id, so the DTO must carry an existing id.
                var grad = repProdutoGrade.BuscarPorId((long)grade.prg_id);
                grad.SetPrg_Ean(grade.prg_ean);
                grad.SetPrg_CodigoEtiqueta(grade.prg_codigoetiqueta);
                grad.SetPrg_Markup(grade.prg_markup);
                repProdutoGrade.Editar(grad);
                repProdutoGrade.Salvar();

                EstoqueAppService svc = new EstoqueAppService(_contexto);
                // Current costs are read before anything is written, so the comparison below uses
                // the stored last purchase cost.
                var custosAtuais = svc.BuscaCustosProduto(codigoProduto, codigoLocal, grade.prg_id);
                // Example: stored cost 10.00 and input 12.50 insert a record of type informado
                // with quantity 0 and last cost 12.50, copying the other current costs unchanged.
                // Equal values insert nothing.
                if (custosAtuais.pre_custoultimacompra != grade.pre_custoultimacompra) //Foi informado um custo manualmente, emitir registro de custo manual para esse produto
                {
                    var repProdEstoque = new ProdutoEstoqueRepository(_contexto);
                    var prodEstoque = new ProdutoEstoque(codigoLocal, null, codigoProduto, grade.prg_id, null, Domain.Enuns.TipoRegistroEstoque.informado, 0,
                        custosAtuais.pre_valorcustomedio, grade.pre_custoultimacompra, custosAtuais.pre_custocomicms,
                        custosAtuais.pre_custosemicms, DateTime.Now, "Registro incluído pelo usuário para manutenção do custo",
                        custosAtuais.pre_valorcustoinformado, true);
                    repProdEstoque.Inserir(prodEstoque);
                    repProdEstoque.Salvar();
                }

                // Same space-joined description as in Incluir; only modalities of this company are
                // used.
                foreach (var modalidade in grade.modalidadeGrade)
                {
                    var modalidadeGrade = repModalidadeGrade.Buscar(m => m.emp_id == codigoEmpresa && m.mgp_id == modalidade.mgp_id);

                    if (modalidadeGrade != null)
                    {
                        if (grade.descricaoGrade != "")
                        {
                            grade.descricaoGrade += " ";
                        }
                        grade.descricaoGrade += modalidadeGrade.mgp_descricao;
                    }
                }

                var repProd = new ProdutoRepository(_contexto);
                var produto = repProd.BuscarPorId(codigoProduto);
                produto.SetPro_UsaGrade(true);
                produto.SetPro_Ean(null);
                repProd.Editar(produto);
                repProd.Salvar();

                var repliscaopadrao = new RepositoryBase<ListaPreco>(this._contexto);
                var listaPadrao = repliscaopadrao.Buscar(l => l.ltp_principal == true && l.emp_id == codigoEmpresa && l.ltp_ativa == true);

                var serviceItensPreco = new ListaPrecoItemAppService(_contexto);
                var repLista = new RepositoryBase<ListaPrecoItem>(this._contexto);
                // A missing sale price becomes 0 before the casts to decimal below.
                grade.prg_valorvenda = grade.prg_valorvenda.HasValue ? grade.prg_valorvenda : 0;

                // Upsert on the principal active list: a new item is added when the variant has
                // none; otherwise only the sale value changes, keeping the item's commission
                // settings.
                if (listaPadrao != null)
                {
                    var item = repLista.Buscar(li => li.ltp_id == listaPadrao.ltp_id && li.prg_id == grad.prg_id);
                    if (item == null)
                    {
                        serviceItensPreco.Incluir(listaPadrao.ltp_id, grad.pro_id, grad.prg_id, (decimal)grade.prg_valorvenda, null, false);
                    }
                    else
                    {
                        serviceItensPreco.Editar(item.lpi_id, (decimal)grade.prg_valorvenda, item.lpi_perccomissao, item.lpi_naocalculacomissao);
                    }
                }

                // Images live in a MongoDB repository outside _contexto. All images of this
                // product and variant are deleted, then the ones in grade.imagens are added, so
                // the DTO's list replaces the stored one.
                var repImagens = new MongoDbRepository<ProdutoImagem>();
                foreach (var im in repImagens.BuscarPor(i => i.pro_id == grad.pro_id && i.prg_id == grad.prg_id))
                {
                    repImagens.Excluir(im);
                }

                repProduto.IncluirImagens(codigoEmpresa, produto.pro_id, grad.prg_id, grade.imagens);

                return grade;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Edits a variant from a dynamic object with prg_id, ean, etiqueta and valorVenda, all
        /// inside a UnitOfWork. Markup, cost, modalities and stock are not touched. The variant's
        /// images are deleted and none are added back.
        /// </summary>
        public ProdutoGrade Editar(int codigoEmpresa, dynamic grade)
        {
            using (UnitOfWork uow = new UnitOfWork())
            {
                try
                {
                    var repProdutoGrade = new ProdutoGradeRepository(uow.contexto);

                    var grad = repProdutoGrade.BuscarPorId((long)grade.prg_id);
                    grad.SetPrg_Ean((string)grade.ean);
                    grad.SetPrg_CodigoEtiqueta((string)grade.etiqueta);

                    // An empty or missing valorVenda leaves the price at zero; otherwise it is
                    // converted to decimal.
                    var valorVenda = decimal.Zero;
                    if (!string.IsNullOrEmpty((string)grade.valorVenda))
                        valorVenda = (decimal)grade.valorVenda;

                    repProdutoGrade.Editar(grad);
                    repProdutoGrade.Salvar();

                    var repProduto = new ProdutoRepository(uow.contexto);
                    // The product comes from the stored variant's pro_id, since this overload
                    // receives no product id.
                    var produto = repProduto.BuscarPorId(grad.pro_id);
                    produto.SetPro_UsaGrade(true);
                    produto.SetPro_Ean(null);
                    repProduto.Editar(produto);
                    repProduto.Salvar();

                    var repStandard = new RepositoryBase<ListaPreco>(uow.contexto);
                    var listaPadrao = repStandard.Buscar(l => l.ltp_principal == true && l.emp_id == codigoEmpresa && l.ltp_ativa == true);

                    var serviceItensPreco = new ListaPrecoItemAppService(uow.contexto);
                    var repItens = new RepositoryBase<ListaPrecoItem>(uow.contexto);

                    // Same upsert as the DTO Editar: the item is added when missing, otherwise its
                    // value is updated with its commission fields kept.
                    if (listaPadrao != null)
                    {
                        var item = repItens.Buscar(li => li.ltp_id == listaPadrao.ltp_id && li.prg_id == grad.prg_id);
                        if (item == null)
                        {
                            serviceItensPreco.Incluir(listaPadrao.ltp_id, grad.pro_id, grad.prg_id, valorVenda, null, false);
                        }
                        else
                        {
                            serviceItensPreco.Editar(item.lpi_id, valorVenda, item.lpi_perccomissao, item.lpi_naocalculacomissao);
                        }
                    }

                    // These MongoDB deletions are not part of the unit of work, so a Rollback does
                    // not restore them.
                    var repProdutoImagem = new MongoDbRepository<ProdutoImagem>();
                    foreach (var im in repProdutoImagem.BuscarPor(i => i.pro_id == grad.pro_id && i.prg_id == grad.prg_id))
                    {
                        repProdutoImagem.Excluir(im);
                    }

                    // One Commit covers the variant, product and price changes made through
                    // uow.contexto.
                    uow.Commit();
                    return grad;
                }
                catch (Exception ex)
                {
                    uow.Rollback();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Lists every variant of a product, active or not, with EAN, sale value and a description.
        /// The description joins, in alphabetical order with ", ", the names of this company's
        /// modalities linked to the variant, e.g. "Azul, M". Coalesce gives an empty string when
        /// there are none.
        /// </summary>
        public IQueryable<ProdutoGradeDTO> RetornaGradesProduto(long codigoEmpresa, long produtoId)
        {
            var repGrades = new RepositoryBase<ProdutoGradeDTO>(new MelbeTroContext());

            var sql = $@"select prg_id, prg_ean, prg_valorvenda, coalesce((select STRING_AGG(ModalidadeGrade.mgp_descricao, ', ' order by ModalidadeGrade.mgp_descricao asc)
                            FROM ModalidadeGrade 
                            WHERE EXISTS (SELECT 1 FROM produto_modalidadegrade where produto_modalidadegrade.prg_id = ProdutoGrade.prg_id 
                            and produto_modalidadegrade.mgp_id = ModalidadeGrade.mgp_id) and ModalidadeGrade.emp_id = {codigoEmpresa}), '') AS descricaoGrade
                            from ProdutoGrade where pro_id = {produtoId}";

            return repGrades.ComandoSql(sql);
        }

        /// <summary>
        /// Builds the sales view of a product's variants. It picks all variants or one
        /// (produtoGradeId), optionally only active ones, then adds value, costs, stock quantity
        /// and attributes for each. Every variant runs its own cost, price, stock and attribute
        /// queries.
        /// </summary>
        public List<GradeProdutoVendasDTO> ListarGradesProdutos(int codigoEmpresa, long codigoLocal, long produtoId, long? produtoGradeId, bool apenasAtivas = false, int? tipoCusto = null)
        {
            var repProdutoGrade = new ProdutoGradeRepository(new MelbeTroContext());
            var svcProduto = new ProdutoAppService(null);
            var svcEstoque = new EstoqueAppService(null);
            var repAtributos = new RepositoryBase<AtributosGradeProdutoDTO>(new MelbeTroContext());
            var repQtde = new RepositoryBase<QuantidadeEstoqueDTO>(new MelbeTroContext());

            var produtoGrades = new List<ProdutoGrade>();
            // Four branches cover the two filters: a null produtoGradeId lists the whole product,
            // and apenasAtivas adds prg_ativa == true.
            if (produtoGradeId == null)
            {
                if (apenasAtivas)
                {
                    produtoGrades = repProdutoGrade.Consultar(p => p.pro_id == produtoId && p.prg_ativa == true).ToList();
                }
                else
                {
                    produtoGrades = repProdutoGrade.Consultar(p => p.pro_id == produtoId).ToList();
                }
            }
            else
            {
                if (apenasAtivas)
                {
                    produtoGrades = repProdutoGrade.Consultar(p => p.pro_id == produtoId && p.prg_id == produtoGradeId && p.prg_ativa == true).ToList();
                }
                else
                {
                    produtoGrades = repProdutoGrade.Consultar(p => p.pro_id == produtoId && p.prg_id == produtoGradeId).ToList();
                }
            }

            var listaGrades = new List<GradeProdutoVendasDTO>();
            foreach (var produtoGrade in produtoGrades)
            {
                decimal valorvenda = 0;
                // When tipoCusto is given, valorVenda holds a cost of that type instead of a sale
                // price.
                if (tipoCusto != null)
                {
                    valorvenda = svcProduto.BuscarCustoProduto(codigoEmpresa, codigoLocal, produtoId, (int)tipoCusto, produtoGrade.prg_id);
                }
                else
                {
                    var repNewStandard = new RepositoryBase<ListaPrecoItem>(new MelbeTroContext());
                    // Takes the item of a principal, active price list for this variant; when none
                    // exists, the null-conditional and ?? give 0.
                    valorvenda = repNewStandard.Buscar(li => li.prg_id == produtoGrade.prg_id && li.ListaPreco.ltp_principal == true && li.ListaPreco.ltp_ativa == true)?.lpi_valorvenda ?? 0;
                
                }

                GradeProdutoVendasDTO grade = new GradeProdutoVendasDTO();
                // Costs and pre_id come from the stock service for this product, location and
                // variant.
                var custos = svcEstoque.BuscaCustosProduto(produtoId, codigoLocal, produtoGrade.prg_id);
                grade.pre_custocomicms = custos.pre_custocomicms;
                grade.pre_custosemicms = custos.pre_custosemicms;
                grade.pre_custoultimacompra = custos.pre_custoultimacompra;
                grade.pre_valorcustoinformado = custos.pre_valorcustoinformado;
                grade.pre_valorcustomedio = custos.pre_valorcustomedio;
                grade.prg_id = produtoGrade.prg_id;
                grade.ean = produtoGrade.prg_ean;
                grade.pre_id = custos.pre_id;
                grade.valorVenda = valorvenda;
                grade.prg_codigoetiqueta = produtoGrade.prg_codigoetiqueta;
                grade.atributos = new List<AtributosGradeProdutoDTO>();
                // The database function F_QtdeEstoque computes the real quantity; First() expects
                // it to return exactly one row.
                var sqlQtde = "select F_QtdeEstoque(" + produtoId.ToString() + ", " + codigoLocal.ToString() + ", " + grade.prg_id.ToString() + ") as pro_quantidadereal";
                var qtde = repQtde.ComandoSql(sqlQtde).First();
                grade.pre_qtde = qtde.pro_quantidadereal;
                // Attributes are read by joining the modality table with produto_modalidadegrade
                // for this variant, without a company filter.
                var sqlGradeModalidade = "select ModalidadeGrade.mgp_id,ModalidadeGrade.mgp_descricao, ModalidadeGrade.mgp_imprimenaetiqueta from ModalidadeGrade inner join produto_modalidadegrade on(ModalidadeGrade.mgp_id = produto_modalidadegrade.mgp_id) where produto_modalidadegrade.prg_id =" + produtoGrade.prg_id.ToString();
                var modalidades = repAtributos.ComandoSql(sqlGradeModalidade).ToList();
                foreach (var atributo in modalidades)
                {
                    AtributosGradeProdutoDTO modalidade = new AtributosGradeProdutoDTO();
                    modalidade.mgp_id = atributo.mgp_id;
                    modalidade.mgp_descricao = atributo.mgp_descricao;
                    modalidade.mgp_imprimenaetiqueta = atributo.mgp_imprimenaetiqueta;
                    grade.atributos.Add(modalidade);
                }
                listaGrades.Add(grade);
            }

            return listaGrades;

        }

        /// <summary>
        /// Returns a page of variants whose product is active and belongs to the company, for sync
        /// download. When dataSincro is given, only products whose data_sincro is later are
        /// included, so a variant is sent again whenever its product changes.
        /// </summary>
        public override RetornoSincroDTO DownloadDados(int codigoEmpresa, long codigoLocal
         , DateTime? dataSincro = null, int pagina = 0, int nroRegistros = 0)
        {
            ProdutoGradeRepository repProdutoGrade = new ProdutoGradeRepository(new MelbeTroContext());


            // Placeholders {0} and {1} in the SQL match the positions in this list, so the company
            // must be added first and the date second.
            List<Object> parametros = new List<Object>();
            parametros.Add(codigoEmpresa);

            var comandoSql =
                @" select produtograde.* from produtograde " +
               @" inner join produto on(Produto.pro_id = ProdutoGrade.pro_id " +
               @" and produto.pro_ativo = true) " +
               @" where produto.emp_id  = {0}";

            if (dataSincro != null)
            {
                parametros.Add(dataSincro);
                comandoSql += @" AND Produto.data_sincro > {1}";
            }

            // Paging uses pagina and nroRegistros, with ordering given as "+PRG_ID"; the result
            // carries the rows and the total count.
            RetornoHttp<ProdutoGrade> dados = repProdutoGrade.ComandoSqlPaginacao(comandoSql, parametros, pagina, nroRegistros, "+PRG_ID");

            // Only the data and total are copied into the sync return object.
            return new RetornoSincroDTO() { dados = dados.dados, total = dados.total };
        }
    }
}
