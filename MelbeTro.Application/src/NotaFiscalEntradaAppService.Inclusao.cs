/*
 * Records an incoming purchase note from a NotaFiscalEntrada payload and writes every related row:
 * the supplier, the note header, its items with stock entries and tax rows, links to
 * purchase-order items, cash outflows or payable installments, payment forms and a received-NFe
 * record. Incluir works in order. It first resolves the emitter's state registration and saves the
 * supplier. It then commits the header, because each later row needs the generated ntf_id. Items
 * are processed one at a time, and financial records come after all items. Most repositories get
 * their own new MelbeTroContext and commit on their own, so every Commit is a separate save.
 */
using MelbeTro.Application;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using MelbeTro.Domain.DTO.API;
using NotaFiscal = MelbeTro.Domain.Entities.NotaFiscal;
using NotaFiscalItem = MelbeTro.Domain.Entities.NotaFiscalItem;
using OrdemCompraItem = MelbeTro.Domain.Entities.OrdemCompraItem;
using Fornecedor = MelbeTro.Domain.Entities.Fornecedor;
using OrigemMercadoria = MelbeTro.Domain.Enuns.OrigemMercadoria;

namespace MelbeTro.Application
{
    public partial class NotaFiscalEntradaAppService : INotaFiscalEntradaAppService
    {
        /// <summary>
        /// Returns the saved header, with its generated ntf_id set by the commit. Many parts of the
        /// payload are dereferenced without null checks: dadosFornecedor and its endereco,
        /// dadosDestinatario, transportadora, faturamento with duplicatas and formaPgto, totaisNf
        /// and itensNf. Several nullable fields are cast directly, such as ntf_dhsaient,
        /// ntf_codigoibgemunemitente and ctc_id, so they must hold values when their branch runs.
        /// </summary>
        public NotaFiscal Incluir(int codigoEmpresa, long codigoLocal, NotaFiscalEntrada notaFiscal)
        {
            // This context is shared by the local lookup, the fiscal-operation lookup and the
            // header insert; the other repositories below each get a new context.
            var context = new MelbeTroContext();
            var localRepo = new LocalRepository(context);
            // The local must exist: its loc_email supplies the default note e-mail, and its loc_id
            // scopes the received-NFe lookup at the end.
            var local = localRepo.BuscarPorId(codigoLocal);

            var pessoaJuridicaRepo = new PessoaJuridicaRepository(new MelbeTroContext());  // gravar ie
            string ie = "";
            // The state registration is resolved only for a 14-character emitter document. For any
            // other length, for example an 11-character CPF, ie stays as the empty string.
            if (notaFiscal.dadosFornecedor.ntf_cnpjcpfemit.Length == 14)
            {
                var pj = pessoaJuridicaRepo.Buscar(pj => pj.pej_cnpj.Numero == notaFiscal.dadosFornecedor.ntf_cnpjcpfemit);
                if (pj != null)
                {
                    var repoPessoa = new PessoaRepository(new MelbeTroContext());
                    var pes = repoPessoa.BuscarPorId(pj.pes_id);
                    // The registration stored on the matching company is used only when its person
                    // belongs to the same empresa. For example, a person with emp_id 3 and
                    // codigoEmpresa 5 falls back to the registration carried on the note.
                    if (pes != null && pes.emp_id == codigoEmpresa)
                    {
                        ie = pj.pej_inscricaoestadual.NumeroInscricaoEstadual;
                    }
                    else
                    {
                        ie = Convert.ToString(notaFiscal.dadosFornecedor.ntf_ieemitente);
                    }

                }
                else
                {
                    // No company record matches this CNPJ, so the registration printed on the note
                    // is used.
                    ie = Convert.ToString(notaFiscal.dadosFornecedor.ntf_ieemitente);
                }
            }


            InscricaoEstadual insc;

            // The test is on ntf_ieemitente, not on ie. A CPF emitter whose note carries a
            // registration still builds InscricaoEstadual from ie, which is "", together with the
            // emitter UF.
            if (notaFiscal.dadosFornecedor.ntf_ieemitente != null)
            {
                insc = new InscricaoEstadual(Convert.ToString(ie), notaFiscal.dadosFornecedor.ntf_ufemitente);
            }
            else
            {
                insc = new InscricaoEstadual("", "");
            }

            Fornecedor fornecedorSalvo = null;

            // The returned supplier's pes_id feeds the header, the cash outflows and the payable
            // installments, so a null result stops the method at the header constructor.
            fornecedorSalvo = SalvarPessoa(codigoEmpresa, codigoLocal, notaFiscal);


            long? vendedorId = notaFiscal.vendedor?.ven_id;

            NotaFiscal notaF = null;

            var cep = new CEP(notaFiscal.dadosFornecedor.endereco.ntf_cepemitente);

            // Defaults to the local's address and is replaced only when the recipient e-mail is
            // neither null nor empty.
            var emailNota = new Email(local.loc_email.Endereco);
            if (notaFiscal.dadosDestinatario.ntf_emaildest != null && notaFiscal.dadosDestinatario.ntf_emaildest != "")
                emailNota = new Email(notaFiscal.dadosDestinatario.ntf_emaildest);

            long? ser_id = null;
            if (notaFiscal.dadosDestinatario.ser_id.HasValue)
                ser_id = notaFiscal.dadosDestinatario.ser_id;


            // The key is kept as received. The header stores only its digits through
            // RetornaNumeros, while the received-NFe lookup and insert at the end use this raw
            // value.
            string chavenfe = notaFiscal.dadosDestinatario.ntf_chavenfe;
            long? ope_id = null;
            OperacaoFiscal operacaoFiscal = null;
            // The fiscal operation is loaded only when both tipooperacao and its ope_id are
            // present. Otherwise operacaoFiscal stays null and condPagamentoNota below becomes
            // null.
            if (notaFiscal.tipooperacao != null)
            {
                if (notaFiscal.tipooperacao.ope_id != null)
                {
                    ope_id = notaFiscal.tipooperacao.ope_id;
                    var repoOperacaoFiscal = new OperacaoFiscalRepository(context);
                    operacaoFiscal = repoOperacaoFiscal.BuscarPorId((long)notaFiscal.tipooperacao.ope_id);
                }
            }
            // The operation's ctg_id is passed as the managerial account for every cash outflow
            // and payable created later.
            long? condPagamentoNota = operacaoFiscal?.ctg_id;
            long? idOperacaoAjuste = null;

            // An adjustment operation is optional; its odc_id goes to the header, and null is
            // passed when it is absent.
            if (notaFiscal.operacaoAjuste != null)
            {
                idOperacaoAjuste = notaFiscal.operacaoAjuste.odc_id;
            }


            // Fixed values mark this header as an entry note (TipoNFe.tnEntrada), a normal NFe and
            // a purchase (TipoNota.Compra). The emitter's address, document and name are copied
            // from the payload. The header gets cfop-independent data only; per-item fiscal data
            // is saved separately below.
            notaF = new NotaFiscal(codigoLocal,
                                   fornecedorSalvo.pes_id,
                                   vendedorId,
                                   ope_id,
                                   ser_id,
                                   (TipoAmbiente)notaFiscal.ntf_ambiente,
                                   1,
                                   notaFiscal.dadosDestinatario.ntf_dataemissao,
                                   notaFiscal.dadosDestinatario.ntf_datainclusao,
                                   (DateTime)notaFiscal.dadosDestinatario.ntf_dhsaient,
                                   TipoNFe.tnEntrada,
                                   notaFiscal.dadosDestinatario.ntf_numero,
                                   TextoHelper.RetornaNumeros(chavenfe),
                                   (IdentificadorDestino)notaFiscal.ntf_identificadordestino,
                                   (TipoEmissao)notaFiscal.ntf_tipoemissao,
                                   notaFiscal.dadosFornecedor.ntf_cnpjcpfemit,
                                   notaFiscal.dadosDestinatario.ntf_idestrangeirodest,
                                   notaFiscal.dadosFornecedor.nomeEmpresa,
                                   notaFiscal.dadosFornecedor.endereco.ntf_logradouroemitente,
                                   notaFiscal.dadosFornecedor.endereco.ntf_numeroenderecoemitente,
                                   notaFiscal.dadosFornecedor.endereco.ntf_complementoemitente,
                                   notaFiscal.dadosFornecedor.endereco.ntf_bairroemitente,
                                   (int)notaFiscal.dadosFornecedor.ntf_codigoibgemunemitente,
                                   notaFiscal.dadosFornecedor.endereco.ntf_municipioemitente,
                                   notaFiscal.dadosFornecedor.endereco.est_sigla,
                                   cep,
                                   notaFiscal.dadosFornecedor.endereco.ntf_bacenpaisemitente,
                                   notaFiscal.dadosFornecedor.endereco.ntf_paisemitente,
                                   notaFiscal.dadosFornecedor.endereco.ntf_telefoneemitente,
                                   insc,
                                   notaFiscal.dadosDestinatario.ntf_inscsuframadest,
                                   notaFiscal.dadosFornecedor.ntf_inscmunicipalemitente,
                                   emailNota,
                                   (ModalidadeFrete)notaFiscal.transportadora.ntf_modalidadefrete,
                                   notaFiscal.ntf_infadicionalfisco,
                                   notaFiscal.ntf_infcomplementar,
                                   Convert.ToInt32(notaFiscal.dadosDestinatario.ser_serie),
                                   notaFiscal.ntf_modelo,
                                   FinalidadeNfe.NFeNormal,
                                   notaFiscal.ntf_protocolo,
                                   TipoNota.Compra,
                                   idOperacaoAjuste,
                                   null,
                                   null,
                                   null);

            // The header is committed before any item so that ntf_id exists. Items, tax rows,
            // installments and payment forms all reference it.
            var notaFiscalRepository = new NotaFiscalRepository(context);
            notaFiscalRepository.Inserir(notaF);
            notaFiscalRepository.Commit();

            // This is the note number, not its id. It appears in the stock entry's context, the
            // payable document number and the cash-entry descriptions, while ntf_id is used as the
            // foreign key.
            long codigoNota = notaF.ntf_numero;

            long? codigoOrdemCompra = null;

            // A purchase order is used only when both ordemDeCompra and its orc_id are present. It
            // drives item linking in the loop and the status update after it.
            if (notaFiscal.ordemDeCompra != null)
            {
                if (notaFiscal.ordemDeCompra.orc_id != null)
                {
                    codigoOrdemCompra = (long)notaFiscal.ordemDeCompra.orc_id;

                }
            }

            // A single correlation repository serves the CFOP lookup for every item in the loop.
            var repoCorrelacao = new CorrelacaoCFOPRepository(new MelbeTroContext());
            foreach (var itemLista in notaFiscal.itensNf)
            {


                // Items with a sub-list of components are handed whole to
                // incluirProdutoDesmembrados, which receives both the note id and the note number.
                // None of the cost, stock, item or tax steps below run for them here.
                if (itemLista.listaDeItens.Count > 0)
                {
                    incluirProdutoDesmembrados(codigoLocal: codigoLocal, codigoNota: notaF.ntf_id, numeroNota: codigoNota, codigoOrdemCompra: codigoOrdemCompra, itemLista: itemLista);
                }
                else
                {
                    long? id = null;
                    long? produtoGradeId = null;
                    // A null grade means the product has no grade. The grade id changes the cost
                    // calculations, the stock entry and how the purchase-order item is matched.
                    if (itemLista.produtoMelbeTro.grade != null)
                    {
                        produtoGradeId = itemLista.produtoMelbeTro.grade.prg_id;
                    }


                    ProdutoRepository repositoryProduto = new ProdutoRepository(new MelbeTroContext());
                    var produto = repositoryProduto.BuscarPorId(itemLista.produtoMelbeTro.pro_id);
                    NCM ncmItem = new NCM(itemLista.nfi_ncm);

                    CFOP cfopItem = new CFOP(itemLista.nfi_cfop);
                    // The item's CFOP is looked up as the supplier's exit CFOP in an Entrada-type
                    // correlation row. For example, a CFOP found as cfop_saida in such a row is
                    // replaced by that row's cfop_entrada. When no row exists, CFOP("") is stored
                    // on the item.
                    var correlacao = repoCorrelacao.Buscar(co => co.cfop_saida == cfopItem.CodigoCfop && co.crr_tiponota == (int)TipoNotaCorrelacaoCFOP.Entrada);
                    CFOP cfopEntrada = new CFOP(correlacao != null ? correlacao.cfop_entrada : "");

                    // Both values stay null when the item has neither a CST nor a CSOSN. When a
                    // regime is present, a missing value becomes 0. For example, nig_cst set with
                    // nig_valoricmsst null gives vlrIcmsST = 0.
                    decimal? vlrIcmsST = null, valorIcms = null;
                    decimal fcpst;

                    // A null FCP-ST becomes 0, so fcpStNota passed to the cost methods is never
                    // null.
                    if (itemLista.fcpst == null)
                        fcpst = 0;
                    else
                        fcpst = (decimal)itemLista.fcpst;

                    decimal? fcpStNota = fcpst;

                    // The CST branch wins whenever nig_cst is set; the CSOSN values are read only
                    // when nig_cst is null.
                    if (itemLista.nig_cst != null)
                    {
                        vlrIcmsST = itemLista.nig_valoricmsst == null ? 0 : (decimal)itemLista.nig_valoricmsst;
                        valorIcms = itemLista.nig_valoricms == null ? 0 : (decimal)itemLista.nig_valoricms;
                    }
                    else if (itemLista.nis_csosn != null)
                    {
                        vlrIcmsST = itemLista.nis_valoricmsst == null ? 0 : (decimal)itemLista.nis_valoricmsst;
                        valorIcms = itemLista.nis_valoricms == null ? 0 : (decimal)itemLista.nis_valoricms;
                    }

                    // These zeroed amounts go to the three average-cost calls. The last-purchase
                    // cost call below receives the raw nullable fields instead.
                    decimal freteItemNota = (decimal)(itemLista.nfi_valorfrete == null ? 0 : itemLista.nfi_valorfrete);
                    decimal seguroItemNota = (decimal)(itemLista.nfi_valorseguro == null ? 0 : itemLista.nfi_valorseguro);
                    decimal descontoItemNota = (decimal)(itemLista.nfi_valordesconto == null ? 0 : itemLista.nfi_valordesconto);
                    decimal outrasDespsesasItemNota = (decimal)(itemLista.nfi_valoroutros == null ? 0 : itemLista.nfi_valoroutros);

                    EstoqueAppService estoqueAppService = new EstoqueAppService();

                    // Last-purchase unit cost for the stock entry. The eighth argument is the
                    // constant 0 in this call and in the three calls that follow.
                    var vlrCusto = estoqueAppService.calcularCustoUltimaCompra(
                        codigoEmpresa,
                        (decimal)itemLista.nfi_qtde,
                        (decimal)itemLista.nfi_valorunitario,
                        itemLista.nps_valorpis,
                        itemLista.nco_valorcofins,
                        valorIcms,
                        0,
                        itemLista.nfi_valordesconto,
                        itemLista.nfi_valoroutros,
                        itemLista.nfi_valorfrete,
                        itemLista.nfi_valorseguro,
                        vlrIcmsST,
                        itemLista.nfi_freteforanota,
                        itemLista.nfi_icmsstforanota,
                        itemLista.nfi_outrasdespesasforanota,
                        fcpStNota);

                    //BUSCAR BASE CALCULO 
                    var vlrCustoMedio = estoqueAppService.CalcularCustoMedio(
                        codigoEmpresa,
                        (decimal)itemLista.nfi_qtde,
                        (decimal)itemLista.nfi_valorunitario,
                        itemLista.produtoMelbeTro.pro_id,
                        itemLista.nps_valorpis,
                        itemLista.nco_valorcofins,
                        valorIcms,
                        0,
                        codigoLocal,
                        produtoGradeId,
                        descontoItemNota,
                        outrasDespsesasItemNota,
                        freteItemNota,
                        seguroItemNota,
                        vlrIcmsST,
                        itemLista.nfi_freteforanota,
                        itemLista.nfi_icmsstforanota,
                        itemLista.nfi_outrasdespesasforanota,
                        fcpStNota);

                    // Same arguments as the average-cost call above, with the result going to the
                    // stock entry's without-ICMS cost.
                    var vlrCustoMedioSemICMS = estoqueAppService.calcularCustoSemICMS(
                         codigoEmpresa,
                         (decimal)itemLista.nfi_qtde,
                         (decimal)itemLista.nfi_valorunitario,
                         itemLista.produtoMelbeTro.pro_id,
                         itemLista.nps_valorpis,
                         itemLista.nco_valorcofins,
                         valorIcms,
                         0,
                         codigoLocal,
                         produtoGradeId,
                         descontoItemNota,
                         outrasDespsesasItemNota,
                         freteItemNota,
                         seguroItemNota,
                         vlrIcmsST,
                         itemLista.nfi_freteforanota,
                         itemLista.nfi_icmsstforanota,
                         itemLista.nfi_outrasdespesasforanota,
                         fcpStNota);


                    // Same argument list again, with the result going to the stock entry's
                    // with-ICMS cost.
                    var vlrCustoMedioComICMS = estoqueAppService.calcularCustoComICMS(
                        codigoEmpresa,
                        (decimal)itemLista.nfi_qtde,
                        (decimal)itemLista.nfi_valorunitario,
                        itemLista.produtoMelbeTro.pro_id,
                        itemLista.nps_valorpis,
                        itemLista.nco_valorcofins,
                        valorIcms,
                        0,
                        codigoLocal,
                        produtoGradeId,
                        descontoItemNota,
                        outrasDespsesasItemNota,
                        freteItemNota,
                        seguroItemNota,
                        vlrIcmsST,
                        itemLista.nfi_freteforanota,
                        itemLista.nfi_icmsstforanota,
                        itemLista.nfi_outrasdespesasforanota,
                        fcpStNota);


                    //CRIAR PRODUTO ESTOQUE
                    var produtoEstoque = estoqueAppService.IncluirRegistroEntrada(
                            codigoLocal,
                            itemLista.produtoMelbeTro.pro_id,
                            (decimal)itemLista.nfi_qtde,
                            null,
                            null,
                            notaFiscal.dadosDestinatario.ntf_numero,
                            notaFiscal.dadosDestinatario.ser_serie,
                            vlrCusto,
                            vlrCustoMedio,
                            vlrCustoMedioSemICMS,
                            vlrCustoMedioComICMS,
                            produtoGradeId
                            );

                    // The stock entry id is stored on the note item and is also passed, through
                    // id.Value, when linking the purchase-order item.
                    id = produtoEstoque.pre_id;

                    var repoItem = new NotaFiscalItemRepository(new MelbeTroContext());

                    // The item sequence counts the items already committed for this note and adds
                    // one. For example, with two items already saved the next gets 3. This relies
                    // on each item being committed before the next one is counted.
                    var ser = repoItem.Consultar(i => i.ntf_id == notaF.ntf_id).Count() + 1;

                    // Despite its name, cst receives the CEST id found by cet_codigo; it stays
                    // null when no CEST row matches.
                    string cst = null;
                    var cest = new CestRepository(new MelbeTroContext()).BuscarPorId(itemLista.cet_codigo);
                    if (cest != null)
                    {
                        cst = cest.cet_id;
                    }

                    // The item stores the mapped entry CFOP rather than the supplier's CFOP, and
                    // links to the stock entry through id. The packaging quantity and unit value
                    // are cast from nullable, so they must be present.
                    var det = new NotaFiscalItem(notaF.ntf_id,
                                    itemLista.produtoMelbeTro.pro_id,
                                    produtoGradeId,
                                    null,
                                    null,
                                    id,
                                    cst,
                                    ser,
                                    itemLista.nfi_ean,
                                    ncmItem,
                                    itemLista.nfi_extipi,
                                    cfopEntrada,
                                    itemLista.nfi_unidademedida,
                                    (decimal)itemLista.nfi_qtde,
                                    (decimal)itemLista.nfi_valorunitario,
                                    itemLista.nfi_valorfrete,
                                    itemLista.nfi_valorseguro,
                                    itemLista.nfi_valordesconto,
                                    itemLista.nfi_valoroutros,
                                    true,
                                    itemLista.nfi_numeropedidocompra,
                                    itemLista.nfi_itempedidocompra,
                                    itemLista.nfi_fci,
                                    itemLista.nfi_informacaoadicional,
                                    null,
                                    null,
                                    null,
                                    null,
                                    itemLista.nfi_freteforanota,
                                    itemLista.nfi_icmsstforanota,
                                    itemLista.nfi_outrasdespesasforanota,
                                    (decimal)itemLista.nfi_qtdeembalagem,
                                    (decimal)itemLista.nfi_vlrunitembalagem,
                                    itemLista.nfi_undmedembalagem,
                                    null,
                                    null);
                    // The commit generates nfi_id. The purchase-order link and the PIS, COFINS and
                    // ICMS rows below all need it.
                    repoItem.Inserir(det);
                    repoItem.Commit();

                    long? itemNotaId = det.nfi_id;

                    var repoOrdemItem = new OrdemCompraItemProdutoEstoqueAppService();
                    // Only with a purchase order: its items are loaded once per note item, and the
                    // first one for the same product is linked to this stock entry and note item.
                    if (codigoOrdemCompra != null)
                    {
                        var repoItemOrdemCompra = new RepositoryBase<OrdemCompraItem>(new MelbeTroContext());
                        var listaOrdens = repoItemOrdemCompra.Consultar(o => o.orc_id == codigoOrdemCompra).ToList();
                        OrdemCompraItem itemOrdemCompra = null;
                        if (produtoGradeId == null)
                        {
                            // Without a grade, any order item with the same pro_id matches,
                            // whatever its prg_id is. When nothing matches, no link is made.
                            itemOrdemCompra = listaOrdens.FirstOrDefault(i => i.pro_id == itemLista.produtoMelbeTro.pro_id);
                            if (itemOrdemCompra != null)
                            {
                                repoOrdemItem.Incluir(itemOrdemCompra.ocp_id, id.Value, itemNotaId.Value);
                            }
                        }
                        else
                        {
                            // With a grade, both pro_id and prg_id must match the order item.
                            itemOrdemCompra = listaOrdens.FirstOrDefault(i => i.pro_id == itemLista.produtoMelbeTro.pro_id && i.prg_id == produtoGradeId);
                            if (itemOrdemCompra != null)
                            {
                                repoOrdemItem.Incluir(itemOrdemCompra.ocp_id, id.Value, itemNotaId.Value);
                            }

                        }
                    }

                    if (itemLista.nps_cstpis != null)
                    {
                        string cstPis;
                        // The PIS CST is read as an integer and padded to two digits, so 1 becomes
                        // "01", before retornaCstPisCofins converts it. Each row is saved with its
                        // own context and commit.
                        cstPis = retornaCstPisCofins(Convert.ToInt32(itemLista.nps_cstpis).ToString("00"));
                        var _nfItemPis = new NfItemPis(det.nfi_id,
                                                        cstPis,
                                                        itemLista.nps_valorbcpis,
                                                        itemLista.nps_percpis,
                                                        itemLista.nps_valorpis,
                                                        0, 0);

                        var repoPis = new NfItemPisRepository(new MelbeTroContext());
                        repoPis.Inserir(_nfItemPis);
                        repoPis.Commit();

                    }

                    if (itemLista.nco_cstcofins != null)
                    {
                        string cstCofins;
                        // Same two-digit padding and conversion as PIS; the COFINS row is saved
                        // only when nco_cstcofins is present.
                        cstCofins = retornaCstPisCofins(Convert.ToInt32(itemLista.nco_cstcofins).ToString("00"));
                        var _nfItemCofins = new NfItemCofins(det.nfi_id,
                                                             cstCofins,
                                                             itemLista.nco_valorbccofins,
                                                             itemLista.nco_perccofins,
                                                             itemLista.nco_valorcofins,
                                                             0, 0);

                        var repo = new NfItemCofinsRepository(new MelbeTroContext());
                        repo.Inserir(_nfItemCofins);
                        repo.Commit();
                    }

                    if (itemLista.nig_cst != null)
                    {

                        // The normal-regime CST is padded to two digits, so 0 becomes "00". The
                        // base-calculation modality is always ValorOperacao, and the ICMS-ST value
                        // is the zero-defaulted vlrIcmsST computed earlier.
                        string _cstIcms = ((int)itemLista.nig_cst).ToString("00");
                        var _iCms = new NfItemIcms(det.nfi_id,
                                        (OrigemMercadoria)itemLista.nig_origemmercadoria,
                                        _cstIcms,
                                        ModalidadeBaseCalculo.ValorOperacao,
                                        itemLista.nig_valorbc,
                                        itemLista.nig_percicms,
                                        itemLista.nig_valoricms,
                                        (ModalidadeBaseCalculoST?)itemLista.nig_modalidadebcst,
                                        itemLista.nig_percmvast,
                                        itemLista.nig_percreducaobcst,
                                        itemLista.nig_valorbcst,
                                        itemLista.nig_percicmsst,
                                        vlrIcmsST,
                                        itemLista.nig_percreducaobc,
                                        itemLista.nig_valoricmsdesonerado,
                                        (MotivoDesoneracao?)itemLista.nig_motivodesoneracao,
                                        itemLista.nig_valoricms,
                                        itemLista.nig_percicmsdiferimento,
                                        itemLista.nig_valoricmsdiferimento,
                                        itemLista.nig_valorbcicmsstretido,
                                        itemLista.nig_valoricmsstretido,
                                        null,
                                        null);
                        var repo = new NfItemIcmsRepository(new MelbeTroContext());
                        repo.Inserir(_iCms);
                        repo.Commit();
                    }
                    else if (itemLista.nis_csosn != null)
                    {
                        string cstIcmsSimples = null;
                        // The CSOSN text is compared with Csosnicms member names, so "Csosn102"
                        // maps to "102". Any other text leaves cstIcmsSimples null, and the row is
                        // still saved with that null.
                        if (itemLista.nis_csosn == Csosnicms.Csosn101.ToString())
                        {
                            cstIcmsSimples = "101";
                        }
                        else if (itemLista.nis_csosn == Csosnicms.Csosn102.ToString())
                        {
                            cstIcmsSimples = "102";
                        }
                        else if (itemLista.nis_csosn == Csosnicms.Csosn103.ToString())
                        {
                            cstIcmsSimples = "103";
                        }
                        else if (itemLista.nis_csosn == Csosnicms.Csosn201.ToString())
                        {
                            cstIcmsSimples = "201";
                        }
                        else if (itemLista.nis_csosn == Csosnicms.Csosn202.ToString())
                        {
                            cstIcmsSimples = "202";
                        }
                        else if (itemLista.nis_csosn == Csosnicms.Csosn203.ToString())
                        {
                            cstIcmsSimples = "203";
                        }
                        else if (itemLista.nis_csosn == Csosnicms.Csosn500.ToString())
                        {
                            cstIcmsSimples = "500";
                        }
                        else if (itemLista.nis_csosn == Csosnicms.Csosn300.ToString())
                        {
                            cstIcmsSimples = "300";
                        }
                        else if (itemLista.nis_csosn == Csosnicms.Csosn400.ToString())
                        {
                            cstIcmsSimples = "400";
                        }

                        // The Simples row takes its origin from nig_origemmercadoria, the same
                        // field the normal-regime branch uses.
                        var _iCms = new NfItemIcmsSimples(det.nfi_id,
                                                          (OrigemMercadoria)itemLista.nig_origemmercadoria,
                                                          cstIcmsSimples,
                                                          itemLista.nis_percicms,
                                                          itemLista.nis_valoricms,
                                                          (ModalidadeBaseCalculoST?)itemLista.nis_modalidadebcst,
                                                          itemLista.nis_percmvast,
                                                          itemLista.nis_percreducaobcst,
                                                          itemLista.nis_valorbcst,
                                                          itemLista.nis_percicmsst,
                                                          vlrIcmsST,
                                                          itemLista.nis_valoricmsstretido,
                                                          itemLista.nis_valorbcstretido,
                                                          ModalidadeBaseCalculo.ValorOperacao,
                                                          itemLista.nis_valorbcicms,
                                                          itemLista.nis_percreducaobcicms,
                                                          itemLista.nis_percicms,
                                                          itemLista.nis_valoricms,
                                                          itemLista.nis_aliquotaicmsstretido,
                                                          null);
                        var repo = new NfItemIcmsSimplesRepository(new MelbeTroContext());
                        repo.Inserir(_iCms);
                        repo.Commit();
                    }
                }


            } // fim foreach (var itemLista in notaFiscal.itensNf)

            // The order status is updated once, after every item has been linked.
            if (codigoOrdemCompra != null)
            {
                OrdemCompraAppService ordemCompraAppService = new OrdemCompraAppService();
                ordemCompraAppService.AlterarStatus(codigoOrdemCompra.Value);
            }


            // Without duplicates, the whole note total vlrTotalNfe goes out as a single cash
            // outflow from the note's current account.
            if (notaFiscal.faturamento.duplicatas.Count() == 0)
            {
                RegistrarSaidaCaixa(codigoLocal: codigoLocal,
                                    codigoNotaFiscal: notaF.ntf_id,
                                    numeroNFe: codigoNota,
                                    codigoContaCorrente: (long)notaFiscal.ctc_id,
                                    codigoPessoa: fornecedorSalvo.pes_id,
                                    valorSaida: notaFiscal.totaisNf.vlrTotalNfe,
                                    codigoContaGerencial: condPagamentoNota);

            }// FIM if (notaFiscal.faturamento.duplicatas.Count() == 0)
            else if (notaFiscal.faturamento.duplicatas.Count() > 0)
            {

                // Only the upfront part, valorTotalAVista, becomes a cash outflow here; the
                // installments are registered below.
                if (notaFiscal.gerarSaidaCaixa)
                {//REGISTRA PARTE À VISTA
                    RegistrarSaidaCaixa(codigoLocal: codigoLocal,
                                        codigoNotaFiscal: notaF.ntf_id,
                                        numeroNFe: codigoNota,
                                        codigoContaCorrente: (long)notaFiscal.ctc_id,
                                        codigoPessoa: fornecedorSalvo.pes_id,
                                        valorSaida: (decimal)notaFiscal.faturamento.valorTotalAVista,
                                        codigoContaGerencial: condPagamentoNota,
                                        complemento: "Nota de Compra nº" + codigoNota + " - Parte A Vista");
                }
                // The payable is assembled as nested ExpandoObjects and passed to IncluirParcelas.
                // It carries the account, the current account, the supplier, the note id and one
                // entry per duplicate.
                dynamic conta = new System.Dynamic.ExpandoObject();
                conta.ctg_id = condPagamentoNota;

                dynamic contaG = new System.Dynamic.ExpandoObject();
                contaG.ctc_id = notaFiscal.ctc_id;

                dynamic pag = new System.Dynamic.ExpandoObject();
                pag.pes_id = fornecedorSalvo.pes_id;

                dynamic par = new System.Dynamic.ExpandoObject();
                par.contaGerencial = conta;
                par.contaCorrente = contaG;
                par.ntf_id = notaF.ntf_id;
                par.nfp_id = null;
                par.pessoa = pag;
                par.cpr_numerodocumento = Convert.ToString(codigoNota);
                // The installment count equals the number of duplicates on the note.
                par.cpr_numeroparcelas = notaFiscal.faturamento.duplicatas.Count();
                par.cpr_pagarreceber = 0;
                par.prc_periodicidade = null;
                par.cpr_intervalodias = null;
                par.cpr_dataprimeiropagamento = null;
                par.cpr_observacao = "Nota de Compra nº" + codigoNota + " - A Prazo";
                par.cpr_descricao = "";
                par.cpr_datainclusao = DateTime.Now;
                par.cpr_contaestornadarelacionada = null;
                par.pessoaAutorizadaId = null;

                bool salvaP = false;
                bool tem_pago = false;
                List<dynamic> parcelas = new List<dynamic>();
                // Installment numbers follow the order of the duplicates, starting at 1. For
                // example, three duplicates get 1, 2 and 3.
                int parcela = 1;
                foreach (var f in notaFiscal.faturamento.duplicatas)
                {
                    string numDup = null;

                    numDup = f.prc_numeroduplicata != null ? f.prc_numeroduplicata : null;

                    dynamic item = new System.Dynamic.ExpandoObject();
                    item.prc_numeroparcela = parcela;
                    item.prc_valor = (decimal)f.vDup;
                    item.prc_datavencimento = f.dVenc;
                    item.bol_id = null;
                    item.prc_codigobarras = null;
                    item.prc_numeroduplicata = numDup;
                    item.statusParcela = 0;
                    item.formaPagamento = null;
                    item.fpg_id = null;
                    item.cpg_id = null;
                    item.condicaoPagamento = null;

                    // A duplicate flagged quitar gets status 2. That same value is later matched
                    // on prc_status to create its cash outflow, and tem_pago records that at least
                    // one exists.
                    if (f.quitar == true)
                    {
                        item.statusParcela = f.quitar ? 2 : 0;

                        if (item.statusParcela == 2)
                        {
                            tem_pago = true;
                        }

                    }

                    parcelas.Add(item);

                    parcela++;
                    salvaP = true;

                } // fim foreach

                par.parcelas = parcelas;

                // salvaP is set inside the loop, so it is true whenever there is at least one
                // duplicate, which this branch already ensures.
                if (salvaP)
                {
                    var repoContas = new ContasPagarReceberAppService();
                    ContaPagarReceber contaPagar = repoContas.IncluirParcelas(codigoLocal, par);
                    if (tem_pago)
                    {
                        var repoParcela = new ParcelaRepository(new MelbeTroContext());
                        // The saved installments are reloaded so that each outflow can carry its
                        // generated prc_id. Only those stored with status 2 produce a cash outflow
                        // for their own value.
                        var parcelasCP = repoParcela.Consultar(p => p.cpr_id == contaPagar.cpr_id).ToList();

                        foreach (var rep in parcelasCP)
                        {
                            if (rep.prc_status == 2)
                            {
                                RegistrarSaidaCaixa(codigoLocal: codigoLocal,
                                                    codigoNotaFiscal: notaF.ntf_id,
                                                    numeroNFe: codigoNota,
                                                    codigoContaCorrente: (long)notaFiscal.ctc_id,
                                                    codigoPessoa: fornecedorSalvo.pes_id,
                                                    valorSaida: rep.prc_valor,
                                                    codigoContaGerencial: condPagamentoNota,
                                                    complemento: "Nota de Compra nº" + codigoNota + " - A Prazo - Parcela " + rep.prc_numeroparcela,
                                                    codigoParcela: rep.prc_id
                                                    );
                            }
                        }
                    }
                }

            } // FIM else if (notaFiscal.faturamento.duplicatas.Count() > 0)


            // Every payment form is saved whichever financial branch ran, one context and commit
            // per row, so formaPgto must not be null.
            foreach (var pag in notaFiscal.faturamento.formaPgto)
            {
                var fpg = new NotaFiscalFormaPgto(notaF.ntf_id,
                                                   pag.fpg_id,
                                                   pag.cpg_id,
                                                   pag.nfp_valor);
                var repoFpg = new NotaFiscalFormaPgtoRepository(new MelbeTroContext());
                repoFpg.Inserir(fpg);
                repoFpg.Commit();
            }

            var nfeDestinadasRepo = new NfeDestinadaRepository(new MelbeTroContext());
            // The lookup uses the local and the raw key. A record is inserted only when none
            // exists, so entering the same key again does not add a second one.
            var nfeDestinada = nfeDestinadasRepo.Buscar(nf => nf.loc_id == local.loc_id && nf.nfd_chavenfe == chavenfe);
            if (nfeDestinada == null)
            {
                DateTime dataAutorizacao = notaFiscal.dataautorizacao;

                // Any status other than Autorizada, not just a cancelled one, is recorded as
                // Cancelada.
                var situacaoNfe = notaFiscal.ntf_status == (int)SituacaoNfe.Autorizada ? SituacaoNfe.Autorizada : SituacaoNfe.Cancelada;

                // int.Parse needs the header's model to be a numeric string, or it throws a
                // FormatException. The operation type comes from the payload's ntf_tipooperacao,
                // not from the fixed entry type used on the header.
                nfeDestinada = new NfeDestinada(chavenfe,
                                                                 local.loc_id,
                                                                 notaF.ntf_numero,
                                                                 notaF.ntf_serie,
                                                                 int.Parse(notaF.ntf_modelo),
                                                                 notaFiscal.dadosFornecedor.ntf_cnpjcpfemit,
                                                                 notaFiscal.dadosFornecedor.ntf_nomefantasiaemitente,
                                                                 dataAutorizacao,
                                                                 (TipoNFe)notaFiscal.ntf_tipooperacao,
                                                                 notaFiscal.totaisNf.vlrTotalNfe,
                                                                 notaF.ntf_dataemissao,
                                                                 notaFiscal.ntf_protocolonfe,
                                                                 situacaoNfe,
                                                                 (TipoAmbiente)notaF.ntf_ambiente
                    );

                nfeDestinadasRepo.Inserir(nfeDestinada);
                nfeDestinadasRepo.Commit();
            }
            // The returned header is the instance inserted above; the items, taxes and payments
            // saved after it are not loaded onto it.
            return notaF;
        }
    }
}
