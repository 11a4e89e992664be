/*
 * Turns a stored invoice and its item rows into the list of per-item detail groups of an
 * electronic invoice, and adds each item's amounts onto the class's shared ICMS and ISSQN total
 * fields as it goes. For every item it reads the product, then looks up the item's tax rows by
 * item id: ICMS or Simples ICMS, FCP, PIS, COFINS, and where they apply DIFAL and ISSQN. It copies
 * them into tax group classes chosen by the company's tax regime and by each stored CST or CSOSN
 * code. A raw SQL table function supplies a last-purchase ICMS amount that only CST 60 uses. The
 * returned list and the updated total fields together carry the result, so any total this method
 * does not reset must be cleared before each call.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Municipal;
using MelbeTro.Domain.Entities.NFe.Informacoes.Total;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.DTO;
using System.Data.Entity;

namespace MelbeTro.Application
{
    /// <summary>
    /// Application Services para menipluar as entidades relacionadas as NFe
    /// </summary>
    public partial class NfeAppService : INfeAppService
    {
        /// <summary>
        /// Builds one det per entry of itensNota, in list order, and adds each item's amounts onto
        /// the shared _icmsTot and _issqnTot fields as it goes. tipoPresencaNota is read only to
        /// decide whether the interstate sharing group is filled. Every lookup below is keyed by
        /// the item's nfi_id.
        /// </summary>
        protected List<det> GetItensCupomWeb(NotaFiscal notaFiscal, List<NotaFiscalItem> itensNota, int tipoPresencaNota)
        {
            // Every repository created below shares this one context instance, so the product,
            // location, company and per-item tax lookups of one call all go through it. The
            // last-purchase query further down is the one read that builds its own separate
            // context.
            var _context = new MelbeTroContext();

            // The company and location repositories are used once, before the loop, to reach the
            // issuing company through the invoice's location.
            var empresaRepository = new EmpresaRepository(_context);
            var localRepository = new LocalRepository(_context);
            // One det is appended at the end of each loop pass, so the result has as many entries
            // as itensNota, in the same order. An empty itensNota returns an empty list after only
            // the location and company lookups and the total resets below have run.
            var _utis = new List<det>();

            //Repositories
            var produtoRepository = new ProdutoRepository(_context);
            // Each tax repository is queried inside the loop with a predicate on the current
            // item's nfi_id, and the result is used as a single row that may be null. Only the
            // FCP, PIS and COFINS lookups have a fallback when no row comes back. The ICMS,
            // Simples, DIFAL and ISSQN rows are dereferenced directly in the branches that use
            // them.
            var nfItemCofinsRepository = new NfItemCofinsRepository(_context);
            var nfItemPisRepository = new NfItemPisRepository(_context);
            var nfItemIssqnRepository = new NfItemIssqnRepository(_context);
            var nfItemIcmsRepository = new NfItemIcmsRepository(_context);
            var nfItemIcmsSimplesRepository = new NfItemIcmsSimplesRepository(_context);
            var nfItemDifalRepository = new NfItemDifalRepository(_context);
            var nfItemFcpRepository = new NfItemFcpRepository(_context);

            // The company is reached through the invoice's location, so both rows must exist.
            var local = localRepository.BuscarPorId(notaFiscal.loc_id);
            // The company supplies emp_id for the last-purchase query and emp_regimetributario,
            // which picks the ICMS branch. It is read once before the loop, so every item of one
            // call follows the same regime.
            var empresa = empresaRepository.BuscarPorId(local.emp_id);

            // Only these seven ICMS totals are reset here. vBC, vBCST, vICMS, vProd, vNF, vPIS,
            // vCOFINS and the other totals are added onto whatever the fields already hold, so the
            // caller must clear them before calling, or values from an earlier run are carried
            // over.
            _icmsTot.vICMSUFDest = 0;
            // The interstate totals reset here are the same ones the DIFAL block adds to further
            // down. Because they start from zero, after the call they hold only this call's items.
            _icmsTot.vICMSUFRemet = 0;
            _icmsTot.vFCPUFDest = 0;
            _icmsTot.vFCPST = 0;
            _icmsTot.vFCPSTRet = 0;
            _icmsTot.vFCP = 0;
            // vIPIDevol is reset here, and nothing below adds to it, so it is 0 when the method
            // returns.
            _icmsTot.vIPIDevol = 0;

            // Each pass is independent except for the shared totals. A failure on any item, such
            // as a missing row, a null read through .Value or a failed parse, throws out of the
            // loop. The totals are then left partly accumulated and no list is returned.
            foreach (var item in itensNota)
            {
                // A fresh det is built for each item. Its imposto is created further down, and its
                // ICMS, PIS and COFINS types are attached only at the end of the pass, after every
                // branch has chosen its group.
                var _det = new det();
                // pro_id must be non-null; its text form is parsed back to an int for the lookup.
                var produto = produtoRepository.BuscarPorId(int.Parse(item.pro_id.ToString()));

                // nItem is copied as stored and not renumbered, so gaps or repeats in
                // nfi_numeroitem reach the output unchanged. In the prod initializer below, CFOP
                // goes through int.Parse, so the stored CFOP code text must hold digits only.
                // cProd falls back to the product id when pro_codigo is zero or negative; for
                // example, pro_codigo 0 with pro_id 57 sends "57".
                _det.nItem = item.nfi_numeroitem;

                // GTIN choice: when the product is flagged as having an invalid EAN, "SEM GTIN" is
                // always sent. Otherwise the item's EAN is used, then the product's EAN, then "SEM
                // GTIN". The taxable GTIN follows the same rule.
                _det.prod = new prod
                {
                    cEAN = produto.pro_eaninvalido
                        ? "SEM GTIN"
                        : !string.IsNullOrEmpty(item.nfi_ean) ? item.nfi_ean
                        : !string.IsNullOrEmpty(produto.pro_ean) ? produto.pro_ean
                        : "SEM GTIN",

                    cEANTrib = produto.pro_eaninvalido
                        ? "SEM GTIN"
                        : !string.IsNullOrEmpty(item.nfi_ean) ? item.nfi_ean
                        : !string.IsNullOrEmpty(produto.pro_ean) ? produto.pro_ean
                        : "SEM GTIN",

                    CFOP = int.Parse(item.nfi_cfop.CodigoCfop),

                    NCM = item.nfi_ncm.CodigoNcm,

                    CEST = item.cet_id,

                    cProd = produto.pro_codigo <= 0 ? item.pro_id.Value.ToString() : produto.pro_codigo.ToString(),

                    pro_id = item.pro_id.Value,

                    indTot = item.nfi_compoevalornota ? IndicadorTotal.ValorItemCompoeTotalNota : IndicadorTotal.ValorItemNaoCompoeTotalNota
                };

                // The FCI number is set only when the item stores one. Otherwise nFCI keeps its
                // default and is left out of the item.
                if (!string.IsNullOrEmpty(item.nfi_fci))
                {
                    _det.prod.nFCI = item.nfi_fci;
                }

                // For a null nullable value ToString returns an empty string, so a missing order
                // item number skips this block instead of failing the parse.
                if (!string.IsNullOrEmpty(item.nfi_itempedidocompra.ToString()))
                {
                    // Example: a stored order item number of 3 becomes the text "3" and parses
                    // back to 3.
                    _det.prod.nItemPed = int.Parse(item.nfi_itempedidocompra.ToString());
                }

                // Commercial and taxable quantity, unit and unit price are all filled from the
                // same item fields. The taxable unit therefore always matches the commercial one
                // in this output.
                _det.prod.qCom = item.nfi_qtde;

                _det.prod.qTrib = item.nfi_qtde;

                _det.prod.uCom = item.nfi_unidademedida;

                _det.prod.uTrib = item.nfi_unidademedida;

                // Discount, freight, other charges and insurance are copied as stored. The regime
                // branches below read these same fields again for the totals through .Value or
                // decimal.Parse, so for regimes 1 and 3 they must be non-null.
                _det.prod.vDesc = item.nfi_valordesconto;

                _det.prod.vFrete = item.nfi_valorfrete;

                _det.prod.vOutro = item.nfi_valoroutros;

                // Gross value is unit price times quantity; both must be non-null or .Value
                // throws.
                _det.prod.vProd = (item.nfi_valorunitario * item.nfi_qtde).Value;

                _det.prod.vSeg = item.nfi_valorseguro;

                // The unit price must be non-null here as well, since .Value throws
                // InvalidOperationException on a null value.
                _det.prod.vUnCom = item.nfi_valorunitario.Value;

                _det.prod.vUnTrib = item.nfi_valorunitario.Value;

                // When ntf_ambiente is 2 every item's description is replaced by the fixed text,
                // whatever the product description is.
                if (notaFiscal.ntf_ambiente == 2)
                {
                    _det.prod.xProd = "NOTA FISCAL EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
                }
                else
                {
                    // Outside environment 2, the product's own description is sent as the item
                    // text.
                    _det.prod.xProd = produto.pro_descricao;
                }

                // Scale indicator and manufacturer CNPJ are sent only together, and only when the
                // item has a CEST, the product flag is true and a CNPJ is stored.
                if (!string.IsNullOrEmpty(_det.prod.CEST) && produto.pro_escalanaorelevante != null && produto.pro_escalanaorelevante == true 
                    && !string.IsNullOrEmpty(produto.pro_cnpjfabricante))
                {
                    // indEscala is set to S only inside this condition. Otherwise indEscala and
                    // CNPJFab keep their defaults and both are left out.
                    _det.prod.indEscala = indEscala.S;
                    _det.prod.CNPJFab = produto.pro_cnpjfabricante;
                }

                //Icms - Retorna os dados de ICMS para o item
                var codigoItem = item.nfi_id;
                // Both ICMS lookups run for every item, whatever the regime. Only the row matching
                // the company's regime is read below, so the other row may be missing.
                var dadosIcms = nfItemIcmsRepository.Buscar(cf => cf.nfi_id == codigoItem);
                var dadosIcmsSimples = nfItemIcmsSimplesRepository.Buscar(ci => ci.nfi_id == codigoItem);
                // FCP is looked up for every item in both regimes. Its values feed the FCP totals
                // and the FCP fields of most ICMS and CSOSN groups below.
                var dadosFcp = nfItemFcpRepository.Buscar(f => f.nfi_id == codigoItem);

                // With no FCP row for the item, a zeroed NfItemFcp is used so the sums and group
                // fields below can read it without null checks. It is only built in memory here
                // and is not added to any repository.
                if (dadosFcp == null)
                {
                    dadosFcp = new NfItemFcp(codigoItem, 0, 0, 0, 0, 0, null, null, null);
                }

                // FCP totals are added for every item, whatever the tax regime or CST.
                _icmsTot.vFCP += CheckValue.CheckDecimal(dadosFcp.nif_vfcp);
                _icmsTot.vFCPST += CheckValue.CheckDecimal(dadosFcp.nif_vfcpst);
                _icmsTot.vFCPSTRet += CheckValue.CheckDecimal(dadosFcp.nif_vfcpret);

                // Stays 0 unless the last-purchase query returns a row with a positive amount. It
                // is read only by the CST 60 group below.
                decimal? vlrIcmsCompra = 0;
                // The emission date is converted by DataHelpers into the value that is used only
                // inside the SQL text below.
                var dataPesquisa = DataHelpers.RetornaDataHoraPesquisaSql(notaFiscal.ntf_dataemissao);

                // The table function receives company, location, product and the emission date
                // formatted by DataHelpers. The date is passed as a quoted text literal, so its
                // format must be one the database accepts for that parameter.
                string sql = "Select * from p_icmssubstituto (" +
                    empresa.emp_id + ", " +
                    local.loc_id + ", " +
                    item.pro_id + ", '" +
                    dataPesquisa.ToString() + "')";

                // This repository gets a new context of its own on every pass, separate from
                // _context. ComandoSql runs the SQL text, and ToList gathers the returned
                // InformacoesUltimaCompraDTO rows before they are counted.
                var repositoryInformacoesUltimaCompraDTO = new RepositoryBase<InformacoesUltimaCompraDTO>(new MelbeTroContext());
                var consultaUltimaCompra = new List<InformacoesUltimaCompraDTO>();
                consultaUltimaCompra = repositoryInformacoesUltimaCompraDTO.ComandoSql(sql).ToList();
                var ultimaCompra = new InformacoesUltimaCompraDTO();
                // With no rows returned, vlrIcmsCompra stays 0 and the empty ultimaCompra instance
                // is never read.
                if (consultaUltimaCompra.Count > 0)
                {
                    ultimaCompra = consultaUltimaCompra.First();

                    // Only the first returned row is used. The retained substitute ICMS is
                    // preferred; plain ICMS is used only when the substitute amount is zero or
                    // less. The amount is prorated by quantity, e.g. 30.00 over a last purchase of
                    // 10 units is 3.00 per unit, and an item quantity of 4 gives 12.00.
                    if (ultimaCompra.vlricmssubstituto > 0)
                    {
                        // A zero last-purchase quantity makes this decimal division throw
                        // DivideByZeroException. So whenever one of the ICMS amounts is positive,
                        // the function must return a nonzero quantity.
                        vlrIcmsCompra = ultimaCompra.vlricmssubstituto / ultimaCompra.qtdeultimacompra;
                        vlrIcmsCompra = vlrIcmsCompra * item.nfi_qtde;
                    }
                    else
                    {
                        // Plain ICMS is used only when the substitute amount is zero, negative, or
                        // null, because a null compares false above. When both amounts are zero or
                        // less, vlrIcmsCompra keeps its starting 0.
                        if (ultimaCompra.vlricms > 0)
                        {
                            vlrIcmsCompra = ultimaCompra.vlricms / ultimaCompra.qtdeultimacompra;
                            vlrIcmsCompra = vlrIcmsCompra * item.nfi_qtde;
                        }
                    }
                }

                //ICMS - Imposto
                _det.imposto = new imposto();

                if (_det.imposto.vTotTrib == 0)
                {
                    _det.imposto.vTotTrib = 0;
                }

                // The approximate tax total is federal plus state plus municipal, e.g. 1.20 + 2.50
                // + 0.30 = 4.00. If any of the three is null the lifted sum is null, the check
                // below is false and vTotTrib keeps its default.
                var vlrTotTrib = item.nfi_valoribptfederal + item.nfi_valoribptestadual;
                var vlrTotTrib2 = vlrTotTrib + item.nfi_valoribptmunicipal;

                // A zero or negative sum also leaves vTotTrib at its default. Only a positive
                // total replaces it.
                if (vlrTotTrib2 > 0)
                {
                    _det.imposto.vTotTrib = vlrTotTrib2;
                }

                // The ICMS container is created for every item, including items whose regime or
                // CST matches no branch. In that case its TipoICMS stays null.
                _det.imposto.ICMS = new ICMS();
                // _csosntn collects the ICMS group chosen by either regime branch. It stays null
                // unless a case below matches the stored code.
                ICMSBasico _csosntn = null;

                // Regime 3 reads the normal ICMS row (dadosIcms) and regime 1 reads the Simples
                // row (dadosIcmsSimples). For any other regime value no ICMS totals, vNF or vProd
                // are added and the item's TipoICMS stays null. The matching row must exist for
                // the regime in use, because its fields are dereferenced directly.
                if (empresa.emp_regimetributario == 3)
                {
                    // Null handling differs by field in this branch. A null BC adds 0, but the ST
                    // base, discount, exempted ICMS, ICMS ST, other charges and unit price go
                    // through .Value and throw InvalidOperationException when null. A regime-3
                    // ICMS row and its item must therefore have all of these stored.
                    _icmsTot.vBC = _icmsTot.vBC + (dadosIcms.nig_valorbc ?? 0);
                    _icmsTot.vBCST = _icmsTot.vBCST + dadosIcms.nig_valorbcst.Value;
                    _icmsTot.vDesc = _icmsTot.vDesc + item.nfi_valordesconto.Value;
                    // Freight is turned into text and parsed back. decimal.ToString and
                    // decimal.Parse both use the current culture, so a stored value such as 4.00
                    // comes back as 4.00. If the value were null, its text would be empty and
                    // decimal.Parse would reject it with FormatException. Insurance follows the
                    // same path below.
                    _icmsTot.vFrete = _icmsTot.vFrete + decimal.Parse(item.nfi_valorfrete.ToString());
                    // The deferred portion is taken off the item's ICMS before it is added to the
                    // total. This matches the vICMS sent for CST 51 below. A null ICMS amount adds
                    // 0, and the deferred amount must then be non-null.
                    _icmsTot.vICMS = _icmsTot.vICMS + (dadosIcms.nig_valoricms.HasValue ? dadosIcms.nig_valoricms.Value - dadosIcms.nig_valoricmsdiferimento.Value : 0);
                    // The exempted ICMS of every regime-3 item is added whatever its CST. That
                    // includes CSTs such as 00 and 10, whose groups below carry no vICMSDeson
                    // field.
                    _icmsTot.vICMSDeson = _icmsTot.vICMSDeson + dadosIcms.nig_valoricmsdesonerado.Value;
                    // Adding zero leaves these totals unchanged. vICMSUFDest and vICMSUFRemet get
                    // their real amounts only in the interstate block further down, and vII and
                    // vIPI keep whatever the caller left in them.
                    _icmsTot.vICMSUFDest = _icmsTot.vICMSUFDest + 0;
                    _icmsTot.vICMSUFRemet = _icmsTot.vICMSUFRemet + 0;
                    _icmsTot.vII = _icmsTot.vII + 0;
                    _icmsTot.vIPI = _icmsTot.vIPI + 0;
                    _icmsTot.vSeg = _icmsTot.vSeg + (decimal.Parse(item.nfi_valorseguro.ToString()));
                    // Per-item invoice total is gross value minus discount plus other charges,
                    // ICMS ST, freight and insurance. For example, 3 x 10.00 = 30.00, minus 2.00
                    // discount, plus 1.00 other, 1.50 ST, 4.00 freight and 0.50 insurance, gives
                    // 35.00.
                    _icmsTot.vNF = _icmsTot.vNF + (((item.nfi_valorunitario.Value * item.nfi_qtde) -
                         item.nfi_valordesconto.Value +
                         item.nfi_valoroutros.Value +
                         dadosIcms.nig_valoricmsst.Value +
                         decimal.Parse(item.nfi_valorfrete.ToString()) +
                         decimal.Parse(item.nfi_valorseguro.ToString())));

                    // vProd is added for every item, whatever its indTot flag. An item marked as
                    // not composing the invoice total still counts here and in vNF above.
                    _icmsTot.vProd = _icmsTot.vProd + (item.nfi_valorunitario.Value * item.nfi_qtde);
                    _icmsTot.vOutro = _icmsTot.vOutro + (item.nfi_valoroutros.Value);
                    // vST sums each item's ICMS ST, the same amount that the vNF sum above
                    // includes per item.
                    _icmsTot.vST = _icmsTot.vST + (dadosIcms.nig_valoricmsst.Value);

                    // The CST text must match one of these cases exactly, including the leading
                    // zero. Any other code leaves _csosntn null, and the item is then sent without
                    // an ICMS type.
                    switch (dadosIcms.nig_cst)
                    {
                        // The casts from stored integers to these enums do no range check. Any
                        // stored number becomes an enum value, even one with no named member.
                        case "00":
                            _csosntn = new ICMS00();
                            _csosntn.CST = Csticms.Cst00;

                            ((ICMS00)_csosntn).modBC = (ModalidadeBaseCalculo)dadosIcms.nig_modalidadebc.Value;
                            ((ICMS00)_csosntn).orig = (OrigemMercadoria)dadosIcms.nig_origemmercadoria;
                            ((ICMS00)_csosntn).pICMS = dadosIcms.nig_percicms.Value;
                            ((ICMS00)_csosntn).vBC = dadosIcms.nig_valorbc.Value;
                            ((ICMS00)_csosntn).vICMS = dadosIcms.nig_valoricms.Value;
                            ((ICMS00)_csosntn).pFCP = dadosFcp.nif_pfcp;
                            ((ICMS00)_csosntn).vFCP = dadosFcp.nif_vfcp;
                            break;
                        // CST 10 fills both the own-operation fields and the ST fields. pMVAST and
                        // pRedBCST are copied as nullable, while the other ST fields use .Value
                        // and must be stored. pFCP and pFCPST are both taken from the same
                        // nif_pfcp column, while the FCP bases and values come from their own
                        // columns.
                        case "10":

                            _csosntn = new ICMS10();
                            _csosntn.CST = Csticms.Cst10;

                            ((ICMS10)_csosntn).modBC = (ModalidadeBaseCalculo)dadosIcms.nig_modalidadebc.Value;
                            ((ICMS10)_csosntn).modBCST = (ModalidadeBaseCalculoST)dadosIcms.nig_modalidadebcst.Value;
                            ((ICMS10)_csosntn).orig = (OrigemMercadoria)dadosIcms.nig_origemmercadoria;
                            ((ICMS10)_csosntn).pICMS = dadosIcms.nig_percicms.Value;
                            ((ICMS10)_csosntn).pICMSST = dadosIcms.nig_percicmsst.Value;
                            ((ICMS10)_csosntn).pMVAST = dadosIcms.nig_percmvast;
                            ((ICMS10)_csosntn).pRedBCST = dadosIcms.nig_percreducaobcst;
                            ((ICMS10)_csosntn).vBC = dadosIcms.nig_valorbc.Value;
                            ((ICMS10)_csosntn).vBCST = dadosIcms.nig_valorbcst.Value;
                            ((ICMS10)_csosntn).vICMS = dadosIcms.nig_valoricms.Value;
                            ((ICMS10)_csosntn).vICMSST = dadosIcms.nig_valoricmsst.Value;
                            ((ICMS10)_csosntn).pFCP = dadosFcp.nif_pfcp;
                            ((ICMS10)_csosntn).pFCPST = dadosFcp.nif_pfcp;
                            ((ICMS10)_csosntn).vBCFCP = dadosFcp.nif_vbcfcp;
                            ((ICMS10)_csosntn).vBCFCPST = dadosFcp.nif_vbcfcpst;
                            ((ICMS10)_csosntn).vFCP = dadosFcp.nif_vfcp;
                            ((ICMS10)_csosntn).vFCPST = dadosFcp.nif_vfcpst;
                            break;
                        case "20":
                            // Both branches build the same ICMS20. The second one also fills
                            // motDesICMS and vICMSDeson, so a null or zero exempted amount leaves
                            // those fields out of the item. CST 30, 70 and 90 follow the same
                            // split.
                            if (dadosIcms.nig_valoricmsdesonerado == null || dadosIcms.nig_valoricmsdesonerado == 0)
                            {
                                // This group has the same shape as CST 00, plus pRedBC, which is
                                // read through .Value and must be stored for CST 20.
                                _csosntn = new ICMS20();
                                _csosntn.CST = Csticms.Cst20;

                                ((ICMS20)_csosntn).modBC = (ModalidadeBaseCalculo)dadosIcms.nig_modalidadebc.Value;
                                ((ICMS20)_csosntn).orig = (OrigemMercadoria)dadosIcms.nig_origemmercadoria;
                                ((ICMS20)_csosntn).pICMS = dadosIcms.nig_percicms.Value;
                                ((ICMS20)_csosntn).pRedBC = dadosIcms.nig_percreducaobc.Value;
                                ((ICMS20)_csosntn).vBC = dadosIcms.nig_valorbc.Value;
                                ((ICMS20)_csosntn).vICMS = dadosIcms.nig_valoricms.Value;
                                ((ICMS20)_csosntn).pFCP = dadosFcp.nif_pfcp;
                                ((ICMS20)_csosntn).vBCFCP = dadosFcp.nif_vbcfcp;
                                ((ICMS20)_csosntn).vFCP = dadosFcp.nif_vfcp;
                            }
                            else
                            {
                                // The reason is read through nig_motivodesoneracao.Value, so a row
                                // with a nonzero exempted amount must also store a reason.
                                // vICMSDeson receives the stored nullable amount as it is.
                                _csosntn = new ICMS20();
                                _csosntn.CST = Csticms.Cst20;

                                ((ICMS20)_csosntn).modBC = (ModalidadeBaseCalculo)dadosIcms.nig_modalidadebc.Value;
                                ((ICMS20)_csosntn).motDesICMS = (MotivoDesoneracao?)dadosIcms.nig_motivodesoneracao.Value;
                                ((ICMS20)_csosntn).orig = (OrigemMercadoria)dadosIcms.nig_origemmercadoria;
                                ((ICMS20)_csosntn).pICMS = dadosIcms.nig_percicms.Value;
                                ((ICMS20)_csosntn).pRedBC = dadosIcms.nig_percreducaobc.Value;
                                ((ICMS20)_csosntn).vBC = dadosIcms.nig_valorbc.Value;
                                ((ICMS20)_csosntn).vICMS = dadosIcms.nig_valoricms.Value;
                                ((ICMS20)_csosntn).vICMSDeson = dadosIcms.nig_valoricmsdesonerado;
                                ((ICMS20)_csosntn).pFCP = dadosFcp.nif_pfcp;
                                ((ICMS20)_csosntn).vBCFCP = dadosFcp.nif_vbcfcp;
                                ((ICMS20)_csosntn).vFCP = dadosFcp.nif_vfcp;
                            }

                            break;
                        // CST 30 carries no own-operation base or ICMS value, only origin, the ST
                        // fields and the FCP ST fields. It uses the same exempted-amount split as
                        // CST 20.
                        case "30":
                            if (dadosIcms.nig_valoricmsdesonerado == null || dadosIcms.nig_valoricmsdesonerado == 0)
                            {
                                _csosntn = new ICMS30();
                                _csosntn.CST = Csticms.Cst30;

                                ((ICMS30)_csosntn).modBCST = (ModalidadeBaseCalculoST)dadosIcms.nig_modalidadebcst.Value;
                                ((ICMS30)_csosntn).orig = (OrigemMercadoria)dadosIcms.nig_origemmercadoria;
                                ((ICMS30)_csosntn).pICMSST = dadosIcms.nig_percicmsst.Value;
                                ((ICMS30)_csosntn).pMVAST = dadosIcms.nig_percmvast;
                                ((ICMS30)_csosntn).pRedBCST = dadosIcms.nig_percreducaobcst;
                                ((ICMS30)_csosntn).vBCST = dadosIcms.nig_valorbcst.Value;
                                ((ICMS30)_csosntn).vICMSST = dadosIcms.nig_valoricmsst.Value;
                                ((ICMS30)_csosntn).pFCPST = dadosFcp.nif_pfcp;
                                ((ICMS30)_csosntn).vBCFCPST = dadosFcp.nif_vbcfcpst;
                                ((ICMS30)_csosntn).vFCPST = dadosFcp.nif_vfcpst;

                            }
                            else
                            {
                                _csosntn = new ICMS30();
                                _csosntn.CST = Csticms.Cst30;

                                ((ICMS30)_csosntn).modBCST = (ModalidadeBaseCalculoST)dadosIcms.nig_modalidadebcst.Value;
                                ((ICMS30)_csosntn).motDesICMS = (MotivoDesoneracao?)dadosIcms.nig_motivodesoneracao.Value;
                                ((ICMS30)_csosntn).orig = (OrigemMercadoria)dadosIcms.nig_origemmercadoria;
                                ((ICMS30)_csosntn).pICMSST = dadosIcms.nig_percicmsst.Value;
                                ((ICMS30)_csosntn).pMVAST = dadosIcms.nig_percmvast;
                                ((ICMS30)_csosntn).pRedBCST = dadosIcms.nig_percreducaobcst;
                                ((ICMS30)_csosntn).vBCST = dadosIcms.nig_valorbcst.Value;
                                ((ICMS30)_csosntn).vICMSDeson = dadosIcms.nig_valoricmsdesonerado;
                                ((ICMS30)_csosntn).vICMSST = dadosIcms.nig_valoricmsst.Value;
                                ((ICMS30)_csosntn).pFCPST = dadosFcp.nif_pfcp;
                                ((ICMS30)_csosntn).vBCFCPST = dadosFcp.nif_vbcfcpst;
                                ((ICMS30)_csosntn).vFCPST = dadosFcp.nif_vfcpst;
                            }
                            break;
                        case "40":
                        case "41":
                        case "50":
                            // CST 40, 41 and 50 share the ICMS40 shape and differ only in the CST
                            // written; 40 is the default when neither check below matches.
                            var cstIcms40 = Csticms.Cst40;

                            if (dadosIcms.nig_cst == "41")
                            {
                                cstIcms40 = Csticms.Cst41;
                            }

                            if (dadosIcms.nig_cst == "50")
                            {
                                cstIcms40 = Csticms.Cst50;
                            }

                            // ICMS40 carries only origin, CST and the optional exemption pair. No
                            // base or amount fields are sent for CST 40, 41 or 50, although their
                            // amounts were still added to the totals above.
                            var _icms40 = new ICMS40();
                            _icms40.orig = (OrigemMercadoria)dadosIcms.nig_origemmercadoria;
                            _icms40.CST = cstIcms40;

                            // A null exempted amount compares as false here, so it takes the else
                            // branch and the reason and value are explicitly cleared.
                            if (dadosIcms.nig_valoricmsdesonerado > 0)
                            {
                                // When the exempted amount is positive the reason must be stored,
                                // because .Value throws on a null reason.
                                _icms40.motDesICMS = (MotivoDesoneracao?)dadosIcms.nig_motivodesoneracao.Value;
                                _icms40.vICMSDeson = dadosIcms.nig_valoricmsdesonerado.Value;
                            }
                            else
                            {
                                _icms40.motDesICMS = null;
                                _icms40.vICMSDeson = null;
                            }

                            _csosntn = _icms40;
                            break;
                        // CST 51 sends ICMS net of the deferred part. For example, a stored ICMS
                        // of 18.00 with 6.00 deferred gives vICMS 12.00 and vICMSDif 6.00. vICMSOp
                        // is taken as stored from its own column and is not recomputed from these
                        // two. Every numeric column read for this CST goes through .Value, so none
                        // may be null.
                        case "51":
                            _csosntn = new ICMS51();
                            _csosntn.CST = Csticms.Cst51;

                            ((ICMS51)_csosntn).modBC = (ModalidadeBaseCalculo?)dadosIcms.nig_modalidadebc.Value;
                            ((ICMS51)_csosntn).orig = (OrigemMercadoria)dadosIcms.nig_origemmercadoria;
                            ((ICMS51)_csosntn).pDif = (decimal?)dadosIcms.nig_percicmsdiferimento.Value;
                            ((ICMS51)_csosntn).pICMS = dadosIcms.nig_percicms.Value;
                            ((ICMS51)_csosntn).pRedBC = (decimal?)dadosIcms.nig_percreducaobc.Value;
                            ((ICMS51)_csosntn).vBC = (decimal?)dadosIcms.nig_valorbc.Value;
                            ((ICMS51)_csosntn).vICMS = (decimal?)dadosIcms.nig_valoricms.Value - dadosIcms.nig_valoricmsdiferimento.Value;
                            ((ICMS51)_csosntn).vICMSDif = (decimal?)dadosIcms.nig_valoricmsdiferimento.Value;
                            ((ICMS51)_csosntn).vICMSOp = (decimal?)dadosIcms.nig_valoricmsoperacao.Value;
                            ((ICMS51)_csosntn).pFCP = dadosFcp.nif_pfcp;
                            ((ICMS51)_csosntn).vBCFCP = dadosFcp.nif_vbcfcp;
                            ((ICMS51)_csosntn).vFCP = dadosFcp.nif_vfcp;
                            break;
                        case "60":
                            // Only CST 60 carries vICMSSubstituto, the value prorated from the
                            // last purchase above; it is 0 when no qualifying purchase row was
                            // found.
                            _csosntn = new ICMS60()
                            {
                                CST = Csticms.Cst60,
                                orig = (OrigemMercadoria)dadosIcms.nig_origemmercadoria,
                                vBCSTRet = (decimal?)dadosIcms.nig_valorbcicmsstretido.Value,
                                vICMSSTRet = dadosIcms.nig_valoricmsstretido.Value,
                                pST = dadosIcms.nig_aliquotaicmsstretido.Value,
                                pFCPSTRet = dadosFcp.nif_pfcpret,
                                vBCFCPSTRet = dadosFcp.nif_vbcfcpret,
                                vFCPSTRet = dadosFcp.nif_vfcpret,
                                vICMSSubstituto = vlrIcmsCompra
                            };
                            break;
                        // CST 70 combines a reduced own-operation base with ST. Unlike CST 10,
                        // pMVAST and pRedBCST go through .Value here, so they must be stored for
                        // this CST. The FCP percentage again fills both pFCP and pFCPST from
                        // nif_pfcp.
                        case "70":
                            if (dadosIcms.nig_valoricmsdesonerado == null || dadosIcms.nig_valoricmsdesonerado == 0)
                            {
                                _csosntn = new ICMS70();
                                _csosntn.CST = Csticms.Cst70;

                                ((ICMS70)_csosntn).modBC = (ModalidadeBaseCalculo)dadosIcms.nig_modalidadebc.Value;
                                ((ICMS70)_csosntn).modBCST = (ModalidadeBaseCalculoST)dadosIcms.nig_modalidadebcst.Value;
                                ((ICMS70)_csosntn).orig = (OrigemMercadoria)dadosIcms.nig_origemmercadoria;
                                ((ICMS70)_csosntn).pICMS = dadosIcms.nig_percicms.Value;
                                ((ICMS70)_csosntn).pICMSST = dadosIcms.nig_percicmsst.Value;
                                ((ICMS70)_csosntn).pMVAST = (decimal?)dadosIcms.nig_percmvast.Value;
                                ((ICMS70)_csosntn).pRedBC = dadosIcms.nig_percreducaobc.Value;
                                ((ICMS70)_csosntn).pRedBCST = (decimal?)dadosIcms.nig_percreducaobcst.Value;
                                ((ICMS70)_csosntn).vBC = dadosIcms.nig_valorbc.Value;
                                ((ICMS70)_csosntn).vBCST = dadosIcms.nig_valorbcst.Value;
                                ((ICMS70)_csosntn).vICMS = dadosIcms.nig_valoricms.Value;
                                ((ICMS70)_csosntn).vICMSST = dadosIcms.nig_valoricmsst.Value;
                                ((ICMS70)_csosntn).pFCP = dadosFcp.nif_pfcp;
                                ((ICMS70)_csosntn).vBCFCP = dadosFcp.nif_vbcfcp;
                                ((ICMS70)_csosntn).vFCP = dadosFcp.nif_vfcp;
                                ((ICMS70)_csosntn).pFCPST = dadosFcp.nif_pfcp;
                                ((ICMS70)_csosntn).vBCFCPST = dadosFcp.nif_vbcfcpst;
                                ((ICMS70)_csosntn).vFCPST = dadosFcp.nif_vfcpst;
                            }
                            else
                            {
                                _csosntn = new ICMS70();
                                _csosntn.CST = Csticms.Cst70;

                                ((ICMS70)_csosntn).modBC = (ModalidadeBaseCalculo)dadosIcms.nig_modalidadebc.Value;
                                ((ICMS70)_csosntn).modBCST = (ModalidadeBaseCalculoST)dadosIcms.nig_modalidadebcst.Value;
                                ((ICMS70)_csosntn).motDesICMS = (MotivoDesoneracao?)dadosIcms.nig_motivodesoneracao.Value;
                                ((ICMS70)_csosntn).orig = (OrigemMercadoria)dadosIcms.nig_origemmercadoria;
                                ((ICMS70)_csosntn).pICMS = dadosIcms.nig_percicms.Value;
                                ((ICMS70)_csosntn).pICMSST = dadosIcms.nig_percicmsst.Value;
                                ((ICMS70)_csosntn).pMVAST = (decimal?)dadosIcms.nig_percmvast.Value;
                                ((ICMS70)_csosntn).pRedBC = dadosIcms.nig_percreducaobc.Value;
                                ((ICMS70)_csosntn).pRedBCST = (decimal?)dadosIcms.nig_percreducaobcst.Value;
                                ((ICMS70)_csosntn).vBC = dadosIcms.nig_valorbc.Value;
                                ((ICMS70)_csosntn).vBCST = dadosIcms.nig_valorbcst.Value;
                                ((ICMS70)_csosntn).vICMS = dadosIcms.nig_valoricms.Value;
                                ((ICMS70)_csosntn).vICMSDeson = dadosIcms.nig_valoricmsdesonerado;
                                ((ICMS70)_csosntn).vICMSST = dadosIcms.nig_valoricmsst.Value;
                                ((ICMS70)_csosntn).pFCP = dadosFcp.nif_pfcp;
                                ((ICMS70)_csosntn).vBCFCP = dadosFcp.nif_vbcfcp;
                                ((ICMS70)_csosntn).vFCP = dadosFcp.nif_vfcp;
                                ((ICMS70)_csosntn).pFCPST = dadosFcp.nif_pfcp;
                                ((ICMS70)_csosntn).vBCFCPST = dadosFcp.nif_vbcfcpst;
                                ((ICMS70)_csosntn).vFCPST = dadosFcp.nif_vfcpst;
                            }
                            break;
                        // CST 90 reads every stored number through .Value before casting it to
                        // nullable. A null column still throws; the casts only make the values fit
                        // the group's nullable properties.
                        case "90":
                            if (dadosIcms.nig_valoricmsdesonerado == null || dadosIcms.nig_valoricmsdesonerado == 0)
                            {

                                _csosntn = new ICMS90();
                                _csosntn.CST = Csticms.Cst90;
                                ((ICMS90)_csosntn).modBC = (ModalidadeBaseCalculo?)dadosIcms.nig_modalidadebc.Value;
                                ((ICMS90)_csosntn).modBCST = (ModalidadeBaseCalculoST?)dadosIcms.nig_modalidadebcst.Value;
                                ((ICMS90)_csosntn).pICMS = (decimal?)dadosIcms.nig_percicms.Value;
                                ((ICMS90)_csosntn).pICMSST = (decimal?)dadosIcms.nig_percicmsst.Value;
                                ((ICMS90)_csosntn).pMVAST = (decimal?)dadosIcms.nig_percmvast.Value;
                                ((ICMS90)_csosntn).pRedBC = (decimal?)dadosIcms.nig_percreducaobc.Value;
                                ((ICMS90)_csosntn).pRedBCST = (decimal?)dadosIcms.nig_percreducaobcst.Value;
                                ((ICMS90)_csosntn).vBC = (decimal?)dadosIcms.nig_valorbc.Value;
                                ((ICMS90)_csosntn).vBCST = (decimal?)dadosIcms.nig_valorbcst.Value;
                                ((ICMS90)_csosntn).vICMS = (decimal?)dadosIcms.nig_valoricms.Value;
                                ((ICMS90)_csosntn).vICMSST = (decimal?)dadosIcms.nig_valoricmsst.Value;
                                ((ICMS90)_csosntn).pFCP = dadosFcp.nif_pfcp;
                                ((ICMS90)_csosntn).vBCFCP = dadosFcp.nif_vbcfcp;
                                ((ICMS90)_csosntn).vFCP = dadosFcp.nif_vfcp;
                                ((ICMS90)_csosntn).pFCPST = dadosFcp.nif_pfcp;
                                ((ICMS90)_csosntn).vBCFCPST = dadosFcp.nif_vbcfcpst;
                                ((ICMS90)_csosntn).vFCPST = dadosFcp.nif_vfcpst;
                            }
                            else
                            {
                                _csosntn = new ICMS90();
                                _csosntn.CST = Csticms.Cst90;

                                ((ICMS90)_csosntn).modBC = (ModalidadeBaseCalculo?)dadosIcms.nig_modalidadebc.Value;
                                ((ICMS90)_csosntn).modBCST = (ModalidadeBaseCalculoST?)dadosIcms.nig_modalidadebcst.Value;
                                ((ICMS90)_csosntn).motDesICMS = (MotivoDesoneracao?)dadosIcms.nig_motivodesoneracao.Value;
                                ((ICMS90)_csosntn).orig = (OrigemMercadoria)dadosIcms.nig_origemmercadoria;
                                ((ICMS90)_csosntn).pICMS = (decimal?)dadosIcms.nig_percicms.Value;
                                ((ICMS90)_csosntn).pICMSST = (decimal?)dadosIcms.nig_percicmsst.Value;
                                ((ICMS90)_csosntn).pMVAST = (decimal?)dadosIcms.nig_percmvast.Value;
                                ((ICMS90)_csosntn).pRedBC = (decimal?)dadosIcms.nig_percreducaobc.Value;
                                ((ICMS90)_csosntn).pRedBCST = (decimal?)dadosIcms.nig_percreducaobcst.Value;
                                ((ICMS90)_csosntn).vBC = (decimal?)dadosIcms.nig_valorbc.Value;
                                ((ICMS90)_csosntn).vBCST = (decimal?)dadosIcms.nig_valorbcst.Value;
                                ((ICMS90)_csosntn).vICMS = (decimal?)dadosIcms.nig_valoricms.Value;
                                ((ICMS90)_csosntn).vICMSDeson = (decimal?)dadosIcms.nig_valoricmsdesonerado.Value;
                                ((ICMS90)_csosntn).vICMSST = (decimal?)dadosIcms.nig_valoricmsst.Value;
                                ((ICMS90)_csosntn).pFCP = dadosFcp.nif_pfcp;
                                ((ICMS90)_csosntn).vBCFCP = dadosFcp.nif_vbcfcp;
                                ((ICMS90)_csosntn).vFCP = dadosFcp.nif_vfcp;
                                ((ICMS90)_csosntn).pFCPST = dadosFcp.nif_pfcp;
                                ((ICMS90)_csosntn).vBCFCPST = dadosFcp.nif_vbcfcpst;
                                ((ICMS90)_csosntn).vFCPST = dadosFcp.nif_vfcpst;
                            }
                            break;
                        case "ST":
                            // The "ST" code is sent as CST 00 with national origin and all ST base
                            // and value fields at zero, whatever the stored ICMS row holds.
                            _csosntn = new ICMSST
                            {
                                CST = Csticms.Cst00,
                                orig = OrigemMercadoria.Nacional,
                                vBCSTDest = 0,
                                vBCSTRet = 0,
                                vICMSSTDest = 0,
                                vICMSSTRet = 0,
                            };

                            break;
                    }

                }

                // This is a separate if rather than an else, but a single stored regime number
                // cannot equal both 1 and 3, so at most one branch runs per item. This branch
                // reads dadosIcmsSimples directly, so a Simples company needs that row for every
                // item.
                if (empresa.emp_regimetributario == 1)
                {
                    // Here the bases, ICMS and ST fall back to 0 when null, while discount, other
                    // charges and unit price still go through .Value. Nothing is added to
                    // vICMSDeson in this regime.
                    _icmsTot.vBC = _icmsTot.vBC + (dadosIcmsSimples.nis_valorbcicms ?? 0);
                    _icmsTot.vBCST = _icmsTot.vBCST + (dadosIcmsSimples.nis_valorbcst ?? 0);
                    _icmsTot.vDesc = _icmsTot.vDesc + item.nfi_valordesconto.Value;
                    _icmsTot.vFrete = _icmsTot.vFrete + decimal.Parse(item.nfi_valorfrete.ToString());
                    _icmsTot.vICMS = _icmsTot.vICMS + (dadosIcmsSimples.nis_valoricms ?? 0);
                    _icmsTot.vICMSDeson = _icmsTot.vICMSDeson + 0;
                    _icmsTot.vICMSUFDest = _icmsTot.vICMSUFDest + 0;
                    _icmsTot.vICMSUFRemet = _icmsTot.vICMSUFRemet + 0;
                    _icmsTot.vII = _icmsTot.vII + 0;
                    _icmsTot.vIPI = _icmsTot.vIPI + 0;
                    _icmsTot.vProd = _icmsTot.vProd + (item.nfi_valorunitario.Value * item.nfi_qtde);
                    // A null Simples ST amount counts as 0 in both vNF and vST, so the two stay
                    // consistent.
                    var valorIcmsSt = dadosIcmsSimples.nis_valoricmsst ?? 0;
                    _icmsTot.vSeg = _icmsTot.vSeg + decimal.Parse(item.nfi_valorseguro.ToString());
                    // Same invoice total as in regime 3, using the Simples ST amount, which counts
                    // as 0 when null.
                    _icmsTot.vNF = _icmsTot.vNF + (((item.nfi_valorunitario.Value * item.nfi_qtde) + item.nfi_valoroutros.Value +
                        valorIcmsSt - item.nfi_valordesconto.Value + decimal.Parse(item.nfi_valorfrete.ToString())) + decimal.Parse(item.nfi_valorseguro.ToString()));

                    _icmsTot.vOutro = _icmsTot.vOutro + (item.nfi_valoroutros.Value);
                    _icmsTot.vST = _icmsTot.vST + (dadosIcmsSimples.nis_valoricmsst ?? 0);

                    // The CSOSN text must match a case exactly. An unknown code leaves _csosntn
                    // null, and the item goes out with no ICMS type even though its amounts were
                    // already added to the totals above.
                    var csosn = dadosIcmsSimples.nis_csosn;

                    switch (csosn)
                    {
                        // CSOSN 101 sends only origin and the Simples credit percentage and value.
                        // A null credit field becomes 0.
                        case "101":
                            _csosntn = new ICMSSN101
                            {
                                CSOSN = Csosnicms.Csosn101,
                                orig = (OrigemMercadoria)dadosIcmsSimples.nis_origemmercadoria,
                                pCredSN = dadosIcmsSimples.nis_perccreditosn ?? 0,
                                vCredICMSSN = dadosIcmsSimples.nis_valorcreditoicmssn ?? 0
                            };
                            break;

                        case "102":
                        case "103":
                        case "300":
                        case "400":
                            // The CSOSN enum is built from the numeric value of the code, so these
                            // four codes rely on the enum's underlying values being equal to the
                            // codes.
                            _csosntn = new ICMSSN102
                            {
                                CSOSN = (Csosnicms)int.Parse(dadosIcmsSimples.nis_csosn),
                                orig = (OrigemMercadoria)dadosIcmsSimples.nis_origemmercadoria
                            };

                            break;

                        // CSOSN 201 reads its ST fields through .Value, so they must be stored,
                        // while the credit percentage and value fall back to 0. The FCP ST fields
                        // come from the FCP row, or from the zeroed fallback row when none exists.
                        case "201":
                            _csosntn = new ICMSSN201
                            {
                                CSOSN = Csosnicms.Csosn201,
                                modBCST = (ModalidadeBaseCalculoST)dadosIcmsSimples.nis_modalidadebcst.Value,
                                orig = (OrigemMercadoria)dadosIcmsSimples.nis_origemmercadoria,
                                pCredSN = dadosIcmsSimples.nis_perccreditosn ?? 0,
                                pICMSST = dadosIcmsSimples.nis_percicmsst.Value,
                                pMVAST = (decimal?)dadosIcmsSimples.nis_percmvast.Value,
                                pRedBCST = (decimal?)dadosIcmsSimples.nis_percreducaobcst.Value,
                                vBCST = dadosIcmsSimples.nis_valorbcst.Value,
                                vCredICMSSN = dadosIcmsSimples.nis_valorcreditoicmssn ?? 0,
                                vICMSST = dadosIcmsSimples.nis_valoricmsst.Value,
                                pFCPST = dadosFcp.nif_pfcp,
                                vBCFCPST = dadosFcp.nif_vbcfcpst,
                                vFCPST = dadosFcp.nif_vfcpst
                            };
                            break;

                        case "202":
                        case "203":
                            // 202 and 203 share one shape and carry no credit fields, unlike 201.
                            _csosntn = new ICMSSN202
                            {
                                CSOSN = (Csosnicms)int.Parse(dadosIcmsSimples.nis_csosn),
                                modBCST = (ModalidadeBaseCalculoST)dadosIcmsSimples.nis_modalidadebcst.Value,
                                orig = (OrigemMercadoria)dadosIcmsSimples.nis_origemmercadoria,
                                pICMSST = dadosIcmsSimples.nis_percicmsst.Value,
                                pMVAST = (decimal?)dadosIcmsSimples.nis_percmvast.Value,
                                pRedBCST = (decimal?)dadosIcmsSimples.nis_percreducaobcst.Value,
                                vBCST = dadosIcmsSimples.nis_valorbcst.Value,
                                vICMSST = dadosIcmsSimples.nis_valoricmsst.Value,
                                pFCPST = dadosFcp.nif_pfcp,
                                vBCFCPST = dadosFcp.nif_vbcfcpst,
                                vFCPST = dadosFcp.nif_vfcpst
                            };
                            break;

                        // CSOSN 500 copies the retained ST base, value and rate as stored, without
                        // .Value, so nulls pass through to the group unchanged.
                        case "500":
                            _csosntn = new ICMSSN500
                            {
                                CSOSN = Csosnicms.Csosn500,
                                orig = (OrigemMercadoria)dadosIcmsSimples.nis_origemmercadoria,
                                vBCSTRet = dadosIcmsSimples.nis_valorbcstretido,
                                vICMSSTRet = dadosIcmsSimples.nis_valoricmsstretido,
                                pFCPSTRet = dadosFcp.nif_pfcpret,
                                vBCFCPSTRet = dadosFcp.nif_vbcfcpret,
                                vFCPSTRet = dadosFcp.nif_vfcpret,
                                pST = dadosIcmsSimples.nis_aliquotaicmsstretido,
                            };

                            break;

                        // CSOSN 900 replaces every null numeric value with 0, but modBC and
                        // modBCST still go through .Value and must be stored.
                        case "900":
                            _csosntn = new ICMSSN900
                            {
                                CSOSN = Csosnicms.Csosn900,
                                modBC = (ModalidadeBaseCalculo?)dadosIcmsSimples.nis_modalidadebc.Value,
                                modBCST = (ModalidadeBaseCalculoST?)dadosIcmsSimples.nis_modalidadebcst.Value,
                                orig = (OrigemMercadoria)dadosIcmsSimples.nis_origemmercadoria,
                                pCredSN = (decimal?)dadosIcmsSimples.nis_perccreditosn ?? 0,
                                pICMS = (decimal?)dadosIcmsSimples.nis_percicms ?? 0,
                                pICMSST = (decimal?)dadosIcmsSimples.nis_percicmsst ?? 0,
                                pMVAST = (decimal?)dadosIcmsSimples.nis_percmvast ?? 0,
                                pRedBC = (decimal?)dadosIcmsSimples.nis_percreducaobcicms ?? 0,
                                pRedBCST = (decimal?)dadosIcmsSimples.nis_percreducaobcst ?? 0,
                                vBC = (decimal?)dadosIcmsSimples.nis_valorbcicms ?? 0,
                                vBCST = (decimal?)dadosIcmsSimples.nis_valorbcst ?? 0,
                                vCredICMSSN = (decimal?)dadosIcmsSimples.nis_valorcreditoicmssn ?? 0,
                                vICMS = (decimal?)dadosIcmsSimples.nis_valoricms ?? 0,
                                vICMSST = (decimal?)dadosIcmsSimples.nis_valoricmsst ?? 0,
                                pFCPST = dadosFcp.nif_pfcp,
                                vBCFCPST = dadosFcp.nif_vbcfcpst,
                                vFCPST = dadosFcp.nif_vfcpst,
                            };

                            break;
                    }
                }

                //Oerações do PIS/COFINS
                _det.imposto.PIS = new PIS();
                // _dadosPisNt holds the chosen PIS group and is attached to the item only at the
                // end of the pass.
                PISBasico _dadosPisNt = null;

                var pisItem = nfItemPisRepository.Buscar(pi => pi.nfi_id == codigoItem);

                // The PIS total counts only items that have a PIS row; a missing row adds nothing.
                if (pisItem != null)
                {
                    _icmsTot.vPIS += pisItem.nps_valorpis ?? 0;
                }
                else
                {
                    _icmsTot.vPIS += 0;
                }

                // Adding zero leaves vIPI and vII unchanged here, as in the regime branches above.
                _icmsTot.vIPI += 0;
                _icmsTot.vII += 0;

                if (pisItem != null)
                {
                    // A CST outside every case leaves _dadosPisNt null and TipoPIS unset for the
                    // item. COFINS below behaves the same way.
                    switch (pisItem.nps_cstpis)
                    {
                        // CST 01 and 02 become PISAliq. The CST enum is cast from the parsed
                        // number, so "02" parses to 2, and the cast relies on CSTPIS having
                        // matching underlying values. A null base, rate or amount becomes 0.
                        case "01":
                        case "02":
                            _dadosPisNt = new PISAliq();
                            _dadosPisNt.CST = (CSTPIS)int.Parse(pisItem.nps_cstpis);
                            ((PISAliq)_dadosPisNt).vBC = pisItem.nps_valorbcpis ?? 0;
                            ((PISAliq)_dadosPisNt).pPIS = pisItem.nps_percpis ?? 0;
                            ((PISAliq)_dadosPisNt).vPIS = pisItem.nps_valorpis ?? 0;
                            break;
                        // These CSTs get a PISNT group that carries only the CST and no amounts.
                        // Any stored PIS amount on the row was still added to vPIS above.
                        case "04":
                        case "05":
                        case "06":
                        case "07":
                        case "08":
                        case "09":
                            _dadosPisNt = new PISNT();
                            _dadosPisNt.CST = (CSTPIS)int.Parse(pisItem.nps_cstpis);

                            break;
                        case "49":
                        case "50":
                        case "51":
                        case "52":
                        case "53":
                        case "54":
                        case "55":
                        case "56":
                        case "60":
                        case "61":
                        case "62":
                        case "63":
                        case "64":
                        case "65":
                        case "66":
                        case "67":
                        case "70":
                        case "71":
                        case "72":
                        case "73":
                        case "74":
                        case "75":
                        case "98":
                        case "99":

                            // Outras is the default for 49 and any listed code without its own
                            // check. 53 and 60 are cast from their numeric value, so they rely on
                            // matching enum values.
                            var cstpis = CSTPIS.pis49;
                            // Each check below overwrites cstpis on its own. The listed codes are
                            // distinct, so at most one check matches, and "49", which has no
                            // check, keeps the pis49 default.
                            if (pisItem.nps_cstpis == "50")
                            {
                                cstpis = CSTPIS.pis50;
                            }
                            if (pisItem.nps_cstpis == "51")
                            {
                                cstpis = CSTPIS.pis51;
                            }

                            if (pisItem.nps_cstpis == "52")
                            {
                                cstpis = CSTPIS.pis52;
                            }
                            if (pisItem.nps_cstpis == "53")
                            {
                                cstpis = (CSTPIS)int.Parse(pisItem.nps_cstpis);
                            }
                            if (pisItem.nps_cstpis == "54")
                            {
                                cstpis = CSTPIS.pis54;
                            }
                            if (pisItem.nps_cstpis == "55")
                            {
                                cstpis = CSTPIS.pis55;
                            }

                            if (pisItem.nps_cstpis == "56")
                            {
                                cstpis = CSTPIS.pis56;
                            }

                            if (pisItem.nps_cstpis == "60")
                            {
                                cstpis = (CSTPIS)int.Parse(pisItem.nps_cstpis);
                            }
                            if (pisItem.nps_cstpis == "61")
                            {
                                cstpis = CSTPIS.pis61;
                            }
                            if (pisItem.nps_cstpis == "62")
                            {
                                cstpis = CSTPIS.pis62;
                            }

                            if (pisItem.nps_cstpis == "62")
                            {
                                cstpis = CSTPIS.pis62;
                            }

                            if (pisItem.nps_cstpis == "63")
                            {
                                cstpis = CSTPIS.pis63;
                            }

                            if (pisItem.nps_cstpis == "64")
                            {
                                cstpis = CSTPIS.pis64;
                            }
                            if (pisItem.nps_cstpis == "65")
                            {
                                cstpis = CSTPIS.pis65;
                            }
                            if (pisItem.nps_cstpis == "66")
                            {
                                cstpis = CSTPIS.pis66;
                            }
                            if (pisItem.nps_cstpis == "67")
                            {
                                cstpis = CSTPIS.pis67;
                            }
                            if (pisItem.nps_cstpis == "70")
                            {
                                cstpis = CSTPIS.pis70;
                            }
                            if (pisItem.nps_cstpis == "71")
                            {
                                cstpis = CSTPIS.pis71;
                            }
                            if (pisItem.nps_cstpis == "72")
                            {
                                cstpis = CSTPIS.pis72;
                            }
                            if (pisItem.nps_cstpis == "73")
                            {
                                cstpis = CSTPIS.pis73;
                            }
                            if (pisItem.nps_cstpis == "74")
                            {
                                cstpis = CSTPIS.pis74;
                            }
                            if (pisItem.nps_cstpis == "75")
                            {
                                cstpis = CSTPIS.pis75;
                            }
                            if (pisItem.nps_cstpis == "98")
                            {
                                cstpis = CSTPIS.pis98;
                            }
                            if (pisItem.nps_cstpis == "99")
                            {
                                cstpis = CSTPIS.pis99;
                            }

                            // PISOutr turns a null base, rate or amount into 0, the same outcome
                            // as the ?? 0 used for PISAliq.
                            _dadosPisNt = new PISOutr();
                            _dadosPisNt.CST = cstpis;
                            ((PISOutr)_dadosPisNt).vBC = pisItem.nps_valorbcpis != null ? pisItem.nps_valorbcpis.Value : 0;
                            ((PISOutr)_dadosPisNt).pPIS = pisItem.nps_percpis != null ? pisItem.nps_percpis.Value : 0;
                            ((PISOutr)_dadosPisNt).vPIS = pisItem.nps_valorpis != null ? pisItem.nps_valorpis.Value : 0;
                            break;
                    }
                }
                else
                {
                    // Items with no PIS row are still sent with a PISOutr group, using CST
                    // Outras23 and all values zero. COFINS does the same below.
                    var _cstpisn = CSTPIS.pis99;
                    // No stored CST is read on this path. pis99 is fixed for every item that lacks
                    // a PIS row.
                    _dadosPisNt = new PISOutr()
                    {
                        CST = _cstpisn,
                        vBC = 0,
                        pPIS = 0,
                        vPIS = 0
                    };
                }

                // The COFINS container is created for every item, and its type is filled from
                // _dadosCofinsBasico at the end of the pass.
                _det.imposto.COFINS = new COFINS();

                COFINSBasico _dadosCofinsBasico = null;

                var dadosCofins = nfItemCofinsRepository.Buscar(co => co.nfi_id == codigoItem);

                // Unlike PIS, the COFINS total is added inside the same check that selects the
                // group. The result is the same: an item with no COFINS row adds nothing.
                if (dadosCofins != null)
                {
                    _icmsTot.vCOFINS += dadosCofins.nco_valorcofins ?? 0;

                    switch (dadosCofins.nco_cstcofins)
                    {
                        case "01":
                        case "02":
                            // Same pattern as PIS: the CST enum is cast from the parsed number, so
                            // "01" gives 1, and a null base, rate or amount becomes 0.
                            _dadosCofinsBasico = new COFINSAliq();
                            _dadosCofinsBasico.CST = (CSTCOFINS)int.Parse(dadosCofins.nco_cstcofins);
                            ((COFINSAliq)_dadosCofinsBasico).vBC = dadosCofins.nco_valorbccofins ?? 0;
                            ((COFINSAliq)_dadosCofinsBasico).pCOFINS = dadosCofins.nco_perccofins ?? 0;
                            ((COFINSAliq)_dadosCofinsBasico).vCOFINS = dadosCofins.nco_valorcofins ?? 0;
                            break;
                        case "04":
                        case "05":
                        case "06":
                        case "07":
                        case "08":
                        case "09":
                            // COFINSNT carries only the CST, with no base, rate or amount.
                            _dadosCofinsBasico = new COFINSNT();
                            _dadosCofinsBasico.CST = (CSTCOFINS)int.Parse(dadosCofins.nco_cstcofins);
                            break;

                        case "49":
                        case "50":
                        case "51":
                        case "52":
                        case "53":
                        case "54":
                        case "55":
                        case "56":
                        case "60":
                        case "61":
                        case "62":
                        case "63":
                        case "64":
                        case "65":
                        case "66":
                        case "67":
                        case "70":
                        case "71":
                        case "72":
                        case "73":
                        case "74":
                        case "75":
                        case "98":
                        case "99":
                            // Mirrors the PIS mapping above code for code, so the two should be
                            // kept in step.
                            var cstcofins = CSTCOFINS.cofins49;

                            if (dadosCofins.nco_cstcofins == "50")
                            {
                                cstcofins = CSTCOFINS.cofins50;
                            }
                            if (dadosCofins.nco_cstcofins == "51")
                            {
                                cstcofins = CSTCOFINS.cofins51;
                            }
                            if (dadosCofins.nco_cstcofins == "52")
                            {
                                cstcofins = CSTCOFINS.cofins52;
                            }
                            if (dadosCofins.nco_cstcofins == "53")
                            {
                                cstcofins = (CSTCOFINS)int.Parse(dadosCofins.nco_cstcofins);
                            }
                            if (dadosCofins.nco_cstcofins == "54")
                            {
                                cstcofins = CSTCOFINS.cofins54;
                            }
                            if (dadosCofins.nco_cstcofins == "55")
                            {
                                cstcofins = CSTCOFINS.cofins55;
                            }
                            if (dadosCofins.nco_cstcofins == "56")
                            {
                                cstcofins = CSTCOFINS.cofins56;
                            }
                            if (dadosCofins.nco_cstcofins == "60")
                            {
                                cstcofins = (CSTCOFINS)int.Parse(dadosCofins.nco_cstcofins);
                            }

                            if (dadosCofins.nco_cstcofins == "61")
                            {
                                cstcofins = CSTCOFINS.cofins61;
                            }

                            if (dadosCofins.nco_cstcofins == "62")
                            {
                                cstcofins = CSTCOFINS.cofins62;
                            }

                            if (dadosCofins.nco_cstcofins == "62")
                            {
                                cstcofins = CSTCOFINS.cofins62;
                            }

                            if (dadosCofins.nco_cstcofins == "63")
                            {
                                cstcofins = CSTCOFINS.cofins63;
                            }

                            if (dadosCofins.nco_cstcofins == "64")
                            {
                                cstcofins = CSTCOFINS.cofins64;
                            }

                            if (dadosCofins.nco_cstcofins == "65")
                            {
                                cstcofins = CSTCOFINS.cofins65;
                            }

                            if (dadosCofins.nco_cstcofins == "66")
                            {
                                cstcofins = CSTCOFINS.cofins66;
                            }

                            if (dadosCofins.nco_cstcofins == "67")
                            {
                                cstcofins = CSTCOFINS.cofins67;
                            }

                            if (dadosCofins.nco_cstcofins == "70")
                            {
                                cstcofins = CSTCOFINS.cofins70;
                            }

                            if (dadosCofins.nco_cstcofins == "71")
                            {
                                cstcofins = CSTCOFINS.cofins71;
                            }

                            if (dadosCofins.nco_cstcofins == "72")
                            {
                                cstcofins = CSTCOFINS.cofins72;
                            }

                            if (dadosCofins.nco_cstcofins == "73")
                            {
                                cstcofins = CSTCOFINS.cofins73;
                            }

                            if (dadosCofins.nco_cstcofins == "74")
                            {
                                cstcofins = CSTCOFINS.cofins74;
                            }

                            if (dadosCofins.nco_cstcofins == "75")
                            {
                                cstcofins = CSTCOFINS.cofins75;
                            }

                            if (dadosCofins.nco_cstcofins == "98")
                            {
                                cstcofins = CSTCOFINS.cofins98;
                            }

                            if (dadosCofins.nco_cstcofins == "99")
                            {
                                cstcofins = CSTCOFINS.cofins99;
                            }

                            // Null base, rate and amount become 0 in the COFINSOutr group.
                            _dadosCofinsBasico = new COFINSOutr();
                            _dadosCofinsBasico.CST = cstcofins;
                            ((COFINSOutr)_dadosCofinsBasico).vBC = dadosCofins.nco_valorbccofins ?? 0;
                            ((COFINSOutr)_dadosCofinsBasico).pCOFINS = dadosCofins.nco_perccofins ?? 0;
                            ((COFINSOutr)_dadosCofinsBasico).vCOFINS = dadosCofins.nco_valorcofins ?? 0;
                            break;
                    }
                }
                else
                {
                    // Items with no COFINS row get COFINSOutr with CST Outras23 and zero values,
                    // and add nothing to the COFINS total.
                    CSTCOFINS _cstpis = CSTCOFINS.cofins99;
                    _dadosCofinsBasico = new COFINSOutr()
                    {
                        CST = _cstpis,
                        vBC = 0,
                        pCOFINS = 0,
                        vCOFINS = 0
                    };

                    // Adding zero leaves vCOFINS unchanged for items that lack a COFINS row.
                    _icmsTot.vCOFINS += 0;
                }


                // The interstate sharing group is filled only when all four invoice conditions
                // hold (note type 0, destination 2, operation 1, empty recipient state
                // registration) and the presence type is 2 or 3. In that case a DIFAL row must
                // exist for the item, since its fields are read without a null check.
                if ((notaFiscal.ntf_tiponota == 0 && notaFiscal.ntf_identificadordestino == 2 && notaFiscal.ntf_tipooperacao == 1 && string.IsNullOrEmpty(notaFiscal.ntf_iedest.NumeroInscricaoEstadual)))
                {

                    // Presence types other than 2 and 3 leave ICMSUFDest unset even when all four
                    // invoice conditions hold. They also add nothing to the three interstate
                    // totals.
                    if (tipoPresencaNota == 2 || tipoPresencaNota == 3)
                    {

                        // The DIFAL row must exist at this point; a null row makes the reads below
                        // throw.
                        var dadosDifal = nfItemDifalRepository.Buscar(d => d.nfi_id == codigoItem);

                        // These sums start from the zeros set before the loop. For example, two
                        // qualifying items with destination ICMS of 3.40 and 1.60 leave
                        // vICMSUFDest at 5.00.
                        _icmsTot.vICMSUFDest = _icmsTot.vICMSUFDest + dadosDifal.nid_valoricmufdestino;
                        _icmsTot.vICMSUFRemet = _icmsTot.vICMSUFRemet + dadosDifal.nid_valoricmuforigem;
                        _icmsTot.vFCPUFDest = _icmsTot.vFCPUFDest + dadosDifal.nid_valorfcp;

                        // The destination FCP base reuses the destination ICMS base.
                        var icmsUfDest = new ICMSUFDest()
                        {
                            vBCUFDest = dadosDifal.nid_bcufdestino,
                            pFCPUFDest = dadosDifal.nid_percfcp.Value,
                            pICMSUFDest = dadosDifal.nid_aliqinternaufdestino,
                            pICMSInter = dadosDifal.nid_aliqinterestadual,
                            pICMSInterPart = dadosDifal.nid_percprovisoriopartilha,
                            vFCPUFDest = dadosDifal.nid_valorfcp.Value,
                            vICMSUFDest = dadosDifal.nid_valoricmufdestino,
                            vICMSUFRemet = dadosDifal.nid_valoricmuforigem,
                            vBCFCPUFDest = dadosDifal.nid_bcufdestino
                        };

                        // Items outside these conditions keep ICMSUFDest at its default, so the
                        // interstate group is left out for them.
                        _det.imposto.ICMSUFDest = icmsUfDest;
                    }
                }

                // Service products must have an ISSQN row. Its taxable-event municipality code
                // must parse as a number, while the incidence municipality and country codes may
                // be null and are then sent as null.
                if (produto.pro_servico)
                {
                    // For service products the ISSQN row must exist. nfs_valorbc, nfs_valorissqn,
                    // nfs_percissqn, nfs_exigibilidadeissqn and nfs_incentivofiscal are read
                    // through .Value, so they must be stored.
                    var dadosIssqn = nfItemIssqnRepository.Buscar(iss => iss.nfi_id == codigoItem);
                    // Only the base, deduction, the two discounts, ISS, retained ISS and other
                    // retentions are summed. vCOFINS, vPIS and vServ have zero added, so they keep
                    // whatever the caller left in them.
                    _issqnTot.vBC = _issqnTot.vBC + dadosIssqn.nfs_valorbc.Value;
                    _issqnTot.vCOFINS = _issqnTot.vCOFINS + 0;
                    _issqnTot.vDeducao = _issqnTot.vDeducao + dadosIssqn.nfs_valordeducao;
                    _issqnTot.vDescCond = _issqnTot.vDescCond + dadosIssqn.nfs_descontocondicionado;
                    _issqnTot.vDescIncond = _issqnTot.vDescIncond + dadosIssqn.nfs_descontoincondicionado;
                    _issqnTot.vISS = _issqnTot.vISS + dadosIssqn.nfs_valorissqn.Value;
                    _issqnTot.vISSRet = _issqnTot.vISSRet + dadosIssqn.nfs_valorretencaoissqn;
                    _issqnTot.vOutro = _issqnTot.vOutro + dadosIssqn.nfs_valoroutrasretencoes;
                    _issqnTot.vPIS = _issqnTot.vPIS + 0;
                    _issqnTot.vServ = _issqnTot.vServ + 0;

                    // IndicadorIss and indIncentivo are cast from stored numbers with no range
                    // check. The list and service codes and the process number are copied as
                    // stored text.
                    var _dadosIssqn = new ISSQN
                    {
                        cListServ = dadosIssqn.nfs_codigolistaservico,
                        cMun = dadosIssqn.nfs_codigomunicipioincidencia != null ? long.Parse(dadosIssqn.nfs_codigomunicipioincidencia) : (long?)null,
                        cMunFG = long.Parse(dadosIssqn.nfs_codigomunicipiofatogerador),
                        cPais = dadosIssqn.nfs_codigopais != null ? int.Parse(dadosIssqn.nfs_codigopais) : (int?)null,
                        cServico = dadosIssqn.nfs_codigoservico,
                        IndicadorIss = (IndicadorISS)dadosIssqn.nfs_exigibilidadeissqn.Value,
                        indIncentivo = (indIncentivo)dadosIssqn.nfs_incentivofiscal.Value,
                        nProcesso = dadosIssqn.nfs_numeroprocesso,
                        vAliq = dadosIssqn.nfs_percissqn.Value,
                        vBC = dadosIssqn.nfs_valorbc.Value,
                        vDeducao = dadosIssqn.nfs_valordeducao,
                        vDescCond = dadosIssqn.nfs_descontocondicionado,
                        vDescIncond = dadosIssqn.nfs_descontoincondicionado,
                        vISSQN = dadosIssqn.nfs_valorissqn.Value,
                        vISSRet = dadosIssqn.nfs_valorretencaoissqn,
                        vOutro = dadosIssqn.nfs_valoroutrasretencoes
                    };

                    // Only service products get an ISSQN group; other items keep the default.
                    _det.imposto.ISSQN = _dadosIssqn;
                }

                // Blank or whitespace-only text leaves infAdProd unset.
                if (!string.IsNullOrWhiteSpace(item.nfi_informacaoadicional))
                {
                    _det.infAdProd = item.nfi_informacaoadicional;
                }

                // Attached only after all branches have run, so each item gets whatever group its
                // codes selected, or null where none matched.
                _det.imposto.ICMS.TipoICMS = _csosntn;
                // The PIS and COFINS types are never null for items that lack a row, because a
                // fixed fallback group is built for them. They can be null when a stored CST
                // matches no case.
                _det.imposto.PIS.TipoPIS = _dadosPisNt;
                _det.imposto.COFINS.TipoCOFINS = _dadosCofinsBasico;

                _utis.Add(_det);
            }

            // Only the list is returned. The totals reach the caller through _icmsTot and
            // _issqnTot, which hold this call's sums on top of any values the method did not
            // reset.
            return _utis;
        }

    }
}
