/*
 * Builds the NF-e line items (det) of one invoice from its stored item rows. In the same pass it
 * adds each item's amounts into the shared total groups _icmsTot, _issqnTot, _retTrib and
 * _valoreRetencao. GetItens reads the invoice's location and company once. Then, for each item, it
 * loads the product and the per-item tax rows keyed by nfi_id: FCP, withholdings, ICMS, PIS,
 * COFINS, IPI, DIFAL and ISSQN. The company's emp_regimetributario chooses between the CST table
 * and the CSOSN table for the ICMS group. Each item's groups are assembled into a det, and the
 * shared totals stay set on the service after the method returns.
 */
using MelbeTro.Agents;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Municipal;
using MelbeTro.Domain.Entities.NFe.Informacoes.Total;
using MelbeTro.Domain.Entities.NFe.Informacoes.Transporte;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application
{
    public partial class NfeAppService : INfeAppService
    {
        /// <summary>
        /// Builds one NF-e line item per entry of itensNota, in the same order, and returns them.
        /// It also adds into the shared totals _icmsTot, _issqnTot, _retTrib and _valoreRetencao.
        /// Only the three interstate-difference totals are reset here; every other total keeps
        /// whatever it already held. A caller must therefore clear the rest before calling, and
        /// must not call this twice for one invoice. An empty itensNota returns an empty list, and
        /// the totals stay as they were apart from those three fields.
        /// </summary>
        protected List<det> GetItens(NotaFiscal notaFiscal, List<NotaFiscalItem> itensNota, int tipoPresencaNota)
        {
            // Every repository is created anew on each call over the same _contexto, so all reads
            // in one call go through one data context. The lookups inside the loop run once per
            // item, and the lot lookup runs once per lot movement, so the number of queries grows
            // with both items and movements.
            EmpresaRepository EmpresaRepository = new EmpresaRepository(_contexto);
            LocalRepository LocalRepository = new LocalRepository(_contexto);
            // lstDet grows by one det per pass of the loop, in the order of itensNota. Nothing is
            // removed or reordered afterwards.
            List<det> lstDet = new List<det>();

            ProdutoRepository ProdutoRepository = new ProdutoRepository(_contexto);
            ProdutoLoteRepository ProdutoLoteRepository = new ProdutoLoteRepository(_contexto);
            NfItemCofinsRepository NfItemCofinsRepository = new NfItemCofinsRepository(_contexto);
            NfItemIpiRepository NfItemIpiRepository = new NfItemIpiRepository(_contexto);
            NfItemPisRepository NfItemPisRepository = new NfItemPisRepository(_contexto);
            NfItemIssqnRepository NfItemIssqnRepository = new NfItemIssqnRepository(_contexto);
            NfItemIcmsRepository NfItemIcmsRepository = new NfItemIcmsRepository(_contexto);
            NfItemIcmsSimplesRepository NfItemIcmsSimplesRepository = new NfItemIcmsSimplesRepository(_contexto);
            NfItemDifalRepository NfItemDifalRepository = new NfItemDifalRepository(_contexto);
            NfItemFcpRepository NfItemFcpRepository = new NfItemFcpRepository(_contexto);
            NfItemRetencaoTributoRepository NfItemRetencaoRepository = new NfItemRetencaoTributoRepository(_contexto);

            // The company comes from the invoice's location, not from the invoice itself. Its
            // emp_regimetributario picks which ICMS table is read for every item. If the location
            // or the company is not found, the next line or the first regime check throws.
            var local = LocalRepository.BuscarPorId(notaFiscal.loc_id);
            // empresa is used only for its emp_regimetributario, which is read in the ICMS step of
            // every item. It is loaded once here, not once per item.
            var empresa = EmpresaRepository.BuscarPorId(local.emp_id);

            // These three totals are only added to inside the DIFAL block further down. They start
            // at zero so that a rebuilt invoice does not carry amounts from an earlier run.
            _icmsTot.vICMSUFDest = 0;
            _icmsTot.vICMSUFRemet = 0;
            _icmsTot.vFCPUFDest = 0;

            // Each pass builds new det, prod and tax objects, so nothing carries from one item to
            // the next except the shared totals. If any item throws, the call ends without
            // returning a list. The totals still keep what the earlier items, and the failing item
            // up to that point, had already added.
            foreach (var item in itensNota)
            {
                // A new det starts with default fields. prod and imposto are always set below,
                // while impostoDevol and infAdProd are set only in their own cases.
                det _det = new det();

                // pro_id must have a value. If it is null, ToString yields an empty string and
                // Int32.Parse throws. If no product is found, the first member access on produto
                // throws.
                var produto = ProdutoRepository.BuscarPorId(Int32.Parse(item.pro_id.ToString()));

                // nItem takes the stored item number as it is, not the position in itensNota. Gaps
                // or repeats in nfi_numeroitem reach the output unchanged.
                _det.nItem = item.nfi_numeroitem;

                prod _prod = new prod();

                // A product flagged as having an invalid barcode always reports "SEM GTIN", even
                // if the item has its own EAN.
                if (produto.pro_eaninvalido)
                {
                    _prod.cEAN = "SEM GTIN";
                    _prod.cEANTrib = "SEM GTIN";
                }
                else
                {
                    // Barcode priority is the item EAN, then the product EAN, then "SEM GTIN". The
                    // commercial barcode and the taxable barcode are always kept the same.
                    _prod.cEAN = !string.IsNullOrEmpty(item.nfi_ean) ? item.nfi_ean : (!string.IsNullOrEmpty(produto.pro_ean) ? produto.pro_ean : "SEM GTIN");
                    _prod.cEANTrib = !string.IsNullOrEmpty(item.nfi_ean) ? item.nfi_ean : (!string.IsNullOrEmpty(produto.pro_ean) ? produto.pro_ean : "SEM GTIN");
                }
                // The CFOP code must be numeric text. Int32.Parse throws on an empty or
                // non-numeric code, and a null nfi_cfop throws first.
                _prod.CFOP = Int32.Parse(item.nfi_cfop.CodigoCfop);
                // The NCM code is copied without parsing, unlike the CFOP just above. Only a null
                // nfi_ncm throws here, and any text, including empty text, passes through.
                _prod.NCM = item.nfi_ncm.CodigoNcm;
                // CEST is copied raw from cet_id. Whether it is empty decides, further down,
                // whether the scale indicator and the manufacturer CNPJ are sent.
                _prod.CEST = item.cet_id;

                // The product's own code is used when it is positive. When it is zero or negative,
                // the database id stands in as the product code.
                _prod.cProd = produto.pro_codigo > 0 ? produto.pro_codigo.ToString() : item.pro_id.Value.ToString();
                // pro_id was already parsed successfully to load the product, so .Value has a
                // value by this point.
                _prod.pro_id = item.pro_id.Value;
                // indTot only marks the item in the output. The totals added further down include
                // the item's gross value and charges whether or not nfi_compoevalornota is set.
                _prod.indTot = item.nfi_compoevalornota ? IndicadorTotal.ValorItemCompoeTotalNota : IndicadorTotal.ValorItemNaoCompoeTotalNota;
                // The FCI number is assigned only when it is filled in; otherwise nFCI keeps its
                // default.
                if (!string.IsNullOrEmpty(item.nfi_fci))
                {
                    _prod.nFCI = item.nfi_fci;
                }
                // A null nullable value gives "" from ToString, so this test only checks that
                // nfi_itempedidocompra has a value.
                if (!string.IsNullOrEmpty(item.nfi_itempedidocompra.ToString()))
                {
                    // The purchase-order item number goes through text to int, so its text must be
                    // a whole number that fits in an int, or Parse throws.
                    _prod.nItemPed = Int32.Parse(item.nfi_itempedidocompra.ToString());
                }
                // Quantity, unit and unit price are copied unchanged into both the commercial and
                // the taxable fields, so no unit conversion is ever reported.
                _prod.qCom = item.nfi_qtde;
                _prod.qTrib = item.nfi_qtde;
                _prod.uCom = item.nfi_unidademedida;
                _prod.uTrib = item.nfi_unidademedida;
                // Discount, freight and other charges go to the item as stored. The same three
                // values are added into the ICMS totals, but only in the two regime branches
                // below. For any other regime code they appear on the item and in no total.
                _prod.vDesc = item.nfi_valordesconto;
                _prod.vFrete = item.nfi_valorfrete;
                _prod.vOutro = item.nfi_valoroutros;
                // Gross item value is unit price times quantity, before discount, freight,
                // insurance or other charges. For example, 3 × 12.50 = 37.50. The call to .Value
                // throws if either factor is null.
                _prod.vProd = (item.nfi_valorunitario * item.nfi_qtde).Value;
                // Insurance follows the same rule: it is copied to the item here and added to vSeg
                // only in the regime branches.
                _prod.vSeg = item.nfi_valorseguro;
                // The vProd calculation above already required a unit price, so these conversions
                // always receive a value. Both the commercial and the taxable unit price carry the
                // stored price unchanged.
                _prod.vUnCom = Convert.ToDecimal(item.nfi_valorunitario);
                _prod.vUnTrib = Convert.ToDecimal(item.nfi_valorunitario);

                // When ntf_ambiente is 2, every description is replaced by the fixed
                // test-environment text instead of the product description.
                if (notaFiscal.ntf_ambiente == 2)
                {
                    _prod.xProd = "NOTA FISCAL EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
                }
                else
                {
                    _prod.xProd = produto.pro_descricao.RemoveEspacoInicioFinal();
                }
                // The scale indicator and the manufacturer's CNPJ are sent only when the item has
                // a CEST. Both conditions must also hold: the product flag is true and a
                // manufacturer CNPJ is filled in. In any other case indEscala stays at its
                // default.
                if (!string.IsNullOrEmpty(_prod.CEST))
                {
                    if (produto.pro_escalanaorelevante != null)
                    {
                        if (Convert.ToBoolean(produto.pro_escalanaorelevante) && !string.IsNullOrEmpty(produto.pro_cnpjfabricante))
                        {
                            _prod.indEscala = Domain.Enuns.indEscala.S;
                            _prod.CNPJFab = produto.pro_cnpjfabricante;
                        }
                    }
                }

                // Batch tracking is added only when the item has lot movements. Each movement
                // becomes one rastro entry, with its quantity taken from the movement and not from
                // the item. An item without movements leaves rastro null rather than holding an
                // empty list.
                if (item.ProdutoLoteMovimento != null && item.ProdutoLoteMovimento.Any())
                {
                    _prod.rastro = new List<Domain.Entities.NFe.Informacoes.Detalhe.rastro>();
                    foreach (var i in item.ProdutoLoteMovimento)
                    {
                        // This is one lookup per movement. If no lot is found, the following
                        // member access throws.
                        var lote = ProdutoLoteRepository.BuscarPorId(i.prl_id);

                        // Two movements of the same lot give two rastro entries, each with its own
                        // quantity; they are not merged. For example, movements of 4 and 6 units
                        // from one lot produce entries with qLote 4 and qLote 6.
                        var rastro = new Domain.Entities.NFe.Informacoes.Detalhe.rastro()
                        {
                            dFab = lote.prl_datafabricacao,
                            dVal = lote.prl_datavencimento,
                            nLote = lote.prl_numerolote,
                            qLote = i.plm_qtde,
                        };

                        // Entries are appended in the order the movements appear in
                        // ProdutoLoteMovimento.
                        _prod.rastro.Add(rastro);
                    }
                }

                // From here on only tax data is added to the det; _prod is not changed again.
                _det.prod = _prod;

                // nfi_id is the key for every per-item tax table read below. The lookup lambdas
                // capture this local value.
                var codigoItem = item.nfi_id;
                // Both ICMS tables are read for every item, but only the one matching the
                // company's regime is used. The one that is used must exist: the regime 3 and
                // regime 1 branches dereference it without a null check.
                var ICMSItem = NfItemIcmsRepository.Buscar(cf => cf.nfi_id == codigoItem);
                var ICMSItemSimples = NfItemIcmsSimplesRepository.Buscar(cf => cf.nfi_id == codigoItem);
                // The FCP row is read for every item under either regime. Its values feed both the
                // totals right below and the FCP fields of most ICMS groups.
                var fcpItem = NfItemFcpRepository.Buscar(f => f.nfi_id == codigoItem);

                // When an item has no FCP row, a placeholder with every value null takes its
                // place. This lets the ICMS groups below copy FCP fields without null checks, and
                // lets the totals add zero.
                if (fcpItem == null)
                {
                    fcpItem = new NfItemFcp(codigoItem, null, null, null, null, null, null, null, null);
                }

                // The FCP totals are added for every item before the tax regime is checked, so
                // they count under either regime.
                _icmsTot.vFCP += fcpItem.nif_vfcp.CheckDecimal();
                _icmsTot.vFCPST += fcpItem.nif_vfcpst.CheckDecimal();
                // The withheld ST FCP total reads nif_vfcpret, the same field that fills vFCPSTRet
                // in the ICMS 60 and CSOSN 500 groups. For example, items holding 1.20 and 0.80
                // there add 2.00 in all.
                _icmsTot.vFCPSTRet += fcpItem.nif_vfcpret.CheckDecimal();

                // Withholdings are stored as one row per tax type. Only the first row of each type
                // is used, and any further rows of the same type are ignored.
                var retencaoTributoItem = NfItemRetencaoRepository.Consultar(f => f.nfi_id == codigoItem);
                if (retencaoTributoItem != null && retencaoTributoItem.Any())
                {
                    // Each type is matched by casting the TipoRetencao member to int, so
                    // nfr_tiporetencao must store the enum's numeric value.
                    var retencaoTributoItemIrrf = retencaoTributoItem.FirstOrDefault(r => r.nfr_tiporetencao == (int)TipoRetencao.IRRF);
                    var retencaoTributoItemCSLL = retencaoTributoItem.FirstOrDefault(r => r.nfr_tiporetencao == (int)TipoRetencao.CSLL);
                    var retencaoTributoItemCOFINS = retencaoTributoItem.FirstOrDefault(r => r.nfr_tiporetencao == (int)TipoRetencao.COFINS);
                    var retencaoTributoItemPIS = retencaoTributoItem.FirstOrDefault(r => r.nfr_tiporetencao == (int)TipoRetencao.PIS);
                    var retencaoTributoItemPREV = retencaoTributoItem.FirstOrDefault(r => r.nfr_tiporetencao == (int)TipoRetencao.INSS);

                    if (retencaoTributoItemIrrf != null)
                    {
                        // Each withholding is added into both the invoice's retTrib group and the
                        // _valoreRetencao accumulator. The base amount reaches retTrib only for
                        // IRRF. For CSLL, COFINS, PIS and social security, only the withheld value
                        // goes into retTrib, while both the base and the value go into
                        // _valoreRetencao.
                        _retTrib.vBCIRRF = _retTrib.vBCIRRF.CheckDecimal() + CheckValue.CheckDecimal(retencaoTributoItemIrrf.nfr_basecalculo);
                        // The group's running value is read through CheckDecimal each time, like
                        // the row's value, and the sum is written back. For example, two items
                        // with IRRF bases 1000 and 500 and values 15 and 7.50 leave 1500 and 22.50
                        // in _retTrib, and the same sums in bcIrrf and vlIrrf.
                        _retTrib.vIRRF = _retTrib.vIRRF.CheckDecimal() + CheckValue.CheckDecimal(retencaoTributoItemIrrf.nfr_valor);
                        _valoreRetencao.bcIrrf += CheckValue.CheckDecimal(retencaoTributoItemIrrf.nfr_basecalculo);
                        _valoreRetencao.vlIrrf += CheckValue.CheckDecimal(retencaoTributoItemIrrf.nfr_valor);
                    }
                    if (retencaoTributoItemCSLL != null)
                    {
                        _retTrib.vRetCSLL = _retTrib.vRetCSLL.CheckDecimal() + CheckValue.CheckDecimal(retencaoTributoItemCSLL.nfr_valor);
                        _valoreRetencao.bcCsll += CheckValue.CheckDecimal(retencaoTributoItemCSLL.nfr_basecalculo);
                        _valoreRetencao.vlCsll += CheckValue.CheckDecimal(retencaoTributoItemCSLL.nfr_valor);
                    }
                    if (retencaoTributoItemCOFINS != null)
                    {
                        _retTrib.vRetCOFINS = _retTrib.vRetCOFINS.CheckDecimal() + CheckValue.CheckDecimal(retencaoTributoItemCOFINS.nfr_valor);

                        _valoreRetencao.bcCofins += CheckValue.CheckDecimal(retencaoTributoItemCOFINS.nfr_basecalculo);
                        _valoreRetencao.vlCofins += CheckValue.CheckDecimal(retencaoTributoItemCOFINS.nfr_valor);
                    }
                    if (retencaoTributoItemPIS != null)
                    {
                        _retTrib.vRetPIS = _retTrib.vRetPIS.CheckDecimal() + CheckValue.CheckDecimal(retencaoTributoItemPIS.nfr_valor);
                        _valoreRetencao.bcPis += CheckValue.CheckDecimal(retencaoTributoItemPIS.nfr_basecalculo);
                        _valoreRetencao.vlPis += CheckValue.CheckDecimal(retencaoTributoItemPIS.nfr_valor);
                    }
                    if (retencaoTributoItemPREV != null)
                    {
                        // Social security rows are matched by TipoRetencao.INSS. They are written
                        // to vRetPrev in the group and to bcInss and vlInss in the accumulator.
                        _retTrib.vRetPrev = _retTrib.vRetPrev.CheckDecimal() + CheckValue.CheckDecimal(retencaoTributoItemPREV.nfr_valor);
                        _valoreRetencao.bcInss += CheckValue.CheckDecimal(retencaoTributoItemPREV.nfr_basecalculo);
                        _valoreRetencao.vlInss += CheckValue.CheckDecimal(retencaoTributoItemPREV.nfr_valor);
                    }
                }

                // A new imposto and impostoDevol are made for each item. impostoDevol is attached
                // to the det only in the returned-IPI branch further down; otherwise it is built
                // and not used.
                var Imposto = new imposto();
                var impostoDevol = new impostoDevol();

                // The approximate tax burden is reported only when ntf_tipooperacao is 1, and only
                // when it is positive. Otherwise it stays 0. The burden is the federal, state and
                // municipal estimates added together; for example, 1.20 + 3.40 + 0.50 = 5.10.
                Imposto.vTotTrib = 0;
                if (notaFiscal.ntf_tipooperacao == 1)
                {
                    var valorTotal = item.nfi_valoribptfederal + item.nfi_valoribptestadual;
                    var valorTotalIbpt = valorTotal + item.nfi_valoribptmunicipal;

                    if (valorTotalIbpt > 0)
                    {
                        Imposto.vTotTrib = valorTotalIbpt;
                    }
                }

                var ICMS = new ICMS();
                // tiposICMS stays null until a case in the matching regime sets it. A company
                // regime other than 3 or 1 always leaves it null, so the item still gets an ICMS
                // wrapper but with no inner group.
                ICMSBasico tiposICMS = null;

                // In this regime the ICMS data comes from NfItemIcms and is keyed by a
                // two-character CST. ICMSItem must not be null here. A CST that matches no case
                // leaves tiposICMS null, but the item totals are still added.
                if (empresa.emp_regimetributario == 3)
                {
                    // All regime 3 totals are added from the ICMS row and the item before the CST
                    // switch. Every item therefore counts in them whatever its CST, even when the
                    // chosen group carries none of those fields. For example, a CST 30 row with a
                    // filled nig_valoricms adds to vICMS, although the ICMS30 group has no vICMS.
                    _icmsTot.vBC += ICMSItem.nig_valorbc.CheckDecimal();
                    // For a null value, Convert.ToDecimal returns 0. A null ST base, relieved
                    // amount or discount therefore adds nothing instead of throwing.
                    _icmsTot.vBCST += Convert.ToDecimal(ICMSItem.nig_valorbcst);
                    _icmsTot.vDesc += Convert.ToDecimal(item.nfi_valordesconto);
                    _icmsTot.vFrete += item.nfi_valorfrete.CheckDecimal();
                    _icmsTot.vICMS += ICMSItem.nig_valoricms.CheckDecimal();
                    _icmsTot.vICMSDeson += Convert.ToDecimal(ICMSItem.nig_valoricmsdesonerado);

                    // Convert.ToDecimal(null) returns 0, so these lines add nothing. The real
                    // DIFAL amounts are added later in this method.
                    _icmsTot.vICMSUFDest += Convert.ToDecimal(null);
                    _icmsTot.vICMSUFRemet += Convert.ToDecimal(null);

                    // vII and vIPI receive 0 in this branch. Import tax is never added anywhere in
                    // this method, and IPI is added in the IPI step further down.
                    _icmsTot.vII += 0;
                    _icmsTot.vIPI += 0;
                    _icmsTot.vSeg += item.nfi_valorseguro.CheckDecimal();
                    // The invoice total per item is gross value − discount + other charges + ICMS
                    // ST + freight + insurance. For example, with 100 − 10 + 5 + 8 + 7 + 2, it is
                    // 112. Returned IPI is added separately further down.
                    _icmsTot.vNF += ((Convert.ToDecimal(item.nfi_valorunitario) * item.nfi_qtde - Convert.ToDecimal(item.nfi_valordesconto) + Convert.ToDecimal(item.nfi_valoroutros)) + Convert.ToDecimal(ICMSItem.nig_valoricmsst)) + item.nfi_valorfrete.CheckDecimal() + item.nfi_valorseguro.CheckDecimal();
                    // The vProd total uses the same unit price times quantity as each item's
                    // vProd. Under regime 3 or 1 it therefore equals the sum of the items' gross
                    // values.
                    _icmsTot.vProd += (Convert.ToDecimal(item.nfi_valorunitario) * item.nfi_qtde);
                    _icmsTot.vOutro += Convert.ToDecimal(item.nfi_valoroutros);
                    // vST adds nig_valoricmsst for any CST. This is the same amount that was
                    // already included in vNF above.
                    _icmsTot.vST += Convert.ToDecimal(ICMSItem.nig_valoricmsst);

                    // The CST is matched as exact text, so it must be two characters with the
                    // leading zero. Text such as "0" or " 00" falls into no case.
                    switch (ICMSItem.nig_cst)
                    {
                        case "00":
                            ICMS00 ICMS00 = new ICMS00()
                            {
                                CST = Csticms.Cst00
                            };
                            // Optional source values are copied only when they are present, so the
                            // group property keeps its default instead of receiving a converted
                            // zero. The origin is cast without a check and throws if it is null.
                            if (ICMSItem.nig_modalidadebc != null)
                                ICMS00.modBC = (ModalidadeBaseCalculo)ICMSItem.nig_modalidadebc;
                            ICMS00.orig = (OrigemMercadoria)ICMSItem.nig_origemmercadoria;
                            if (ICMSItem.nig_percicms != null)
                                ICMS00.pICMS = Convert.ToDecimal(ICMSItem.nig_percicms);
                            if (ICMSItem.nig_valorbc != null)
                                ICMS00.vBC = Convert.ToDecimal(ICMSItem.nig_valorbc);
                            if (ICMSItem.nig_valoricms != null)
                                ICMS00.vICMS = Convert.ToDecimal(ICMSItem.nig_valoricms);

                            // The FCP rate and value are copied as nullable fields. With the
                            // placeholder row both stay null, so the group carries no FCP amounts.
                            ICMS00.pFCP = fcpItem.nif_pfcp;
                            ICMS00.vFCP = fcpItem.nif_vfcp;
                            tiposICMS = ICMS00;
                            break;

                        case "10":
                            ICMS10 ICMS10 = new ICMS10()
                            {
                                CST = Csticms.Cst10
                            };

                            if (ICMSItem.nig_modalidadebc != null)
                                ICMS10.modBC = (ModalidadeBaseCalculo?)ICMSItem.nig_modalidadebc;
                            if (ICMSItem.nig_modalidadebcst != null)
                                ICMS10.modBCST = (ModalidadeBaseCalculoST?)ICMSItem.nig_modalidadebcst;
                            // CST 10 fills both the own-operation fields and the ST fields. pMVAST
                            // and pRedBCST are copied as nullable values, without the decimal
                            // conversion used for the other percentages.
                            ICMS10.orig = (OrigemMercadoria)ICMSItem.nig_origemmercadoria;
                            if (ICMSItem.nig_percicms != null)
                                ICMS10.pICMS = Convert.ToDecimal(ICMSItem.nig_percicms);
                            if (ICMSItem.nig_percicmsst != null)
                                ICMS10.pICMSST = Convert.ToDecimal(ICMSItem.nig_percicmsst);
                            if (ICMSItem.nig_percmvast != null)
                                ICMS10.pMVAST = ICMSItem.nig_percmvast;
                            if (ICMSItem.nig_percreducaobcst != null)
                                ICMS10.pRedBCST = ICMSItem.nig_percreducaobcst;
                            if (ICMSItem.nig_valorbc != null)
                                ICMS10.vBC = Convert.ToDecimal(ICMSItem.nig_valorbc);
                            if (ICMSItem.nig_valorbcst != null)
                                ICMS10.vBCST = Convert.ToDecimal(ICMSItem.nig_valorbcst);
                            if (ICMSItem.nig_valoricms != null)
                                ICMS10.vICMS = Convert.ToDecimal(ICMSItem.nig_valoricms);
                            if (ICMSItem.nig_valoricmsst != null)
                                ICMS10.vICMSST = Convert.ToDecimal(ICMSItem.nig_valoricmsst);

                            ICMS10.pFCP = fcpItem.nif_pfcp;
                            // pFCPST is filled from the plain FCP rate, nif_pfcp. The ST-specific
                            // base and value, however, come from the ST fields.
                            ICMS10.pFCPST = fcpItem.nif_pfcp;
                            ICMS10.vBCFCP = fcpItem.nif_vbcfcp;
                            ICMS10.vBCFCPST = fcpItem.nif_vbcfcpst;
                            ICMS10.vFCP = fcpItem.nif_vfcp;
                            ICMS10.vFCPST = fcpItem.nif_vfcpst;
                            tiposICMS = ICMS10;

                            break;

                        case "20":
                            // The version with a relief reason and a relieved amount is used only
                            // when the relieved ICMS is neither null nor zero. A null nullable
                            // turns into "" through Convert.ToString, so the first test catches
                            // null.
                            if (string.IsNullOrEmpty(Convert.ToString(ICMSItem.nig_valoricmsdesonerado)) || ICMSItem.nig_valoricmsdesonerado == 0)
                            {
                                ICMS20 ICMS20 = new ICMS20()
                                {
                                    CST = Csticms.Cst20
                                };

                                if (ICMSItem.nig_modalidadebc != null)
                                    ICMS20.modBC = (ModalidadeBaseCalculo?)ICMSItem.nig_modalidadebc;
                                ICMS20.orig = (OrigemMercadoria)ICMSItem.nig_origemmercadoria;
                                if (ICMSItem.nig_percicms != null)
                                    ICMS20.pICMS = Convert.ToDecimal(ICMSItem.nig_percicms);
                                if (ICMSItem.nig_percreducaobc != null)
                                    ICMS20.pRedBC = Convert.ToDecimal(ICMSItem.nig_percreducaobc);
                                if (ICMSItem.nig_valorbc != null)
                                    ICMS20.vBC = Convert.ToDecimal(ICMSItem.nig_valorbc);
                                if (ICMSItem.nig_valoricms != null)
                                    ICMS20.vICMS = Convert.ToDecimal(ICMSItem.nig_valoricms);

                                ICMS20.pFCP = fcpItem.nif_pfcp;
                                ICMS20.vBCFCP = fcpItem.nif_vbcfcp;
                                ICMS20.vFCP = fcpItem.nif_vfcp;
                                tiposICMS = ICMS20;
                            }
                            else
                            {
                                // This variant differs from the one above only in setting
                                // motDesICMS and vICMSDeson. For example, a relieved amount of 25
                                // takes this path and sends 25 with the stored reason. An amount
                                // of 0 or null takes the path above and sends neither field.
                                ICMS20 ICMS20 = new ICMS20()
                                {
                                    CST = Csticms.Cst20
                                };
                                if (ICMSItem.nig_modalidadebc != null)
                                    ICMS20.modBC = (ModalidadeBaseCalculo?)ICMSItem.nig_modalidadebc;
                                if (ICMSItem.nig_motivodesoneracao != null)
                                    ICMS20.motDesICMS = (MotivoDesoneracao?)ICMSItem.nig_motivodesoneracao;
                                ICMS20.orig = (OrigemMercadoria)ICMSItem.nig_origemmercadoria;
                                if (ICMSItem.nig_percicms != null)
                                    ICMS20.pICMS = Convert.ToDecimal(ICMSItem.nig_percicms);
                                if (ICMSItem.nig_percreducaobc != null)
                                    ICMS20.pRedBC = Convert.ToDecimal(ICMSItem.nig_percreducaobc);
                                if (ICMSItem.nig_valorbc != null)
                                    ICMS20.vBC = Convert.ToDecimal(ICMSItem.nig_valorbc);
                                if (ICMSItem.nig_valoricms != null)
                                    ICMS20.vICMS = Convert.ToDecimal(ICMSItem.nig_valoricms);
                                if (ICMSItem.nig_valoricmsdesonerado != null)
                                    ICMS20.vICMSDeson = ICMSItem.nig_valoricmsdesonerado;

                                ICMS20.pFCP = fcpItem.nif_pfcp;
                                ICMS20.vBCFCP = fcpItem.nif_vbcfcp;
                                ICMS20.vFCP = fcpItem.nif_vfcp;
                                tiposICMS = ICMS20;
                            }
                            break;

                        case "30":
                            // CST 30 uses the same relief test as CST 20. Neither variant sets
                            // vBC, pICMS or vICMS: the group carries only the ST fields, the
                            // relief fields and FCP ST.
                            if (string.IsNullOrEmpty(Convert.ToString(ICMSItem.nig_valoricmsdesonerado)) || ICMSItem.nig_valoricmsdesonerado == 0)
                            {
                                ICMS30 ICMS30 = new ICMS30()
                                {
                                    CST = Csticms.Cst30
                                };
                                if (ICMSItem.nig_modalidadebcst != null)
                                    ICMS30.modBCST = (ModalidadeBaseCalculoST?)ICMSItem.nig_modalidadebcst;
                                ICMS30.orig = (OrigemMercadoria)ICMSItem.nig_origemmercadoria;
                                if (ICMSItem.nig_percicmsst != null)
                                    ICMS30.pICMSST = Convert.ToDecimal(ICMSItem.nig_percicmsst);
                                if (ICMSItem.nig_percmvast != null)
                                    ICMS30.pMVAST = ICMSItem.nig_percmvast;
                                if (ICMSItem.nig_percreducaobcst != null)
                                    ICMS30.pRedBCST = ICMSItem.nig_percreducaobcst;
                                if (ICMSItem.nig_valorbcst != null)
                                    ICMS30.vBCST = Convert.ToDecimal(ICMSItem.nig_valorbcst);
                                if (ICMSItem.nig_valoricmsst != null)
                                    ICMS30.vICMSST = Convert.ToDecimal(ICMSItem.nig_valoricmsst);

                                ICMS30.pFCPST = fcpItem.nif_pfcp;
                                ICMS30.vBCFCPST = fcpItem.nif_vbcfcpst;
                                ICMS30.vFCPST = fcpItem.nif_vfcpst;
                                tiposICMS = ICMS30;
                            }
                            else
                            {
                                ICMS30 ICMS30 = new ICMS30()
                                {
                                    CST = Csticms.Cst30
                                };
                                if (ICMSItem.nig_modalidadebcst != null)
                                    ICMS30.modBCST = (ModalidadeBaseCalculoST?)ICMSItem.nig_modalidadebcst;
                                if (ICMSItem.nig_motivodesoneracao != null)
                                    ICMS30.motDesICMS = (MotivoDesoneracao?)ICMSItem.nig_motivodesoneracao;
                                ICMS30.orig = (OrigemMercadoria)ICMSItem.nig_origemmercadoria;
                                if (ICMSItem.nig_percicmsst != null)
                                    ICMS30.pICMSST = Convert.ToDecimal(ICMSItem.nig_percicmsst);
                                if (ICMSItem.nig_percmvast != null)
                                    ICMS30.pMVAST = ICMSItem.nig_percmvast;
                                if (ICMSItem.nig_percreducaobcst != null)
                                    ICMS30.pRedBCST = ICMSItem.nig_percreducaobcst;
                                if (ICMSItem.nig_valorbcst != null)
                                    ICMS30.vBCST = Convert.ToDecimal(ICMSItem.nig_valorbcst);
                                if (ICMSItem.nig_valoricmsdesonerado != null)
                                    ICMS30.vICMSDeson = ICMSItem.nig_valoricmsdesonerado;
                                if (ICMSItem.nig_valoricmsst != null)
                                    ICMS30.vICMSST = Convert.ToDecimal(ICMSItem.nig_valoricmsst);

                                ICMS30.pFCPST = fcpItem.nif_pfcp;
                                ICMS30.vBCFCPST = fcpItem.nif_vbcfcpst;
                                ICMS30.vFCPST = fcpItem.nif_vfcpst;
                                tiposICMS = ICMS30;
                            }

                            break;

                        case "40":
                        case "41":
                        case "50":

                            // CSTs 40, 41 and 50 share the ICMS40 group. Only the CST value
                            // differs. Any CST other than 41 or 50 that reaches this point stays
                            // as 40.
                            Csticms CST = Csticms.Cst40;
                            if (ICMSItem.nig_cst == "41")
                            {
                                CST = Csticms.Cst41;
                            }
                            if (ICMSItem.nig_cst == "50")
                            {
                                CST = Csticms.Cst50;
                            }
                            // The ICMS40 group holds only the origin, the CST and the relief pair.
                            // No base, rate or FCP is sent for these CSTs, although the totals
                            // above still include the row's amounts.
                            ICMS40 ICMS40 = new ICMS40()
                            {
                                orig = (OrigemMercadoria)ICMSItem.nig_origemmercadoria,
                                CST = CST
                            };
                            // The relief reason and amount are sent only when the relieved amount
                            // is positive. A null or zero amount clears both fields explicitly.
                            if (ICMSItem.nig_valoricmsdesonerado > 0)
                            {
                                // A positive amount with a null nig_motivodesoneracao gives a null
                                // reason through the nullable cast. The amount is then sent
                                // without a reason.
                                ICMS40.motDesICMS = (MotivoDesoneracao?)ICMSItem.nig_motivodesoneracao;
                                ICMS40.vICMSDeson = ICMSItem.nig_valoricmsdesonerado;
                            }
                            else
                            {
                                ICMS40.motDesICMS = null;
                                ICMS40.vICMSDeson = null;
                            }

                            tiposICMS = ICMS40;
                            break;

                        case "51":
                            // Every source value here is cast without a null check. The vICMS cast
                            // to non-nullable decimal throws if either the ICMS value or the
                            // deferred value is null. The reported ICMS is the value after
                            // deferral; for example, 180 − 60 = 120.
                            ICMS51 ICMS51 = new ICMS51()
                            {
                                CST = Csticms.Cst51,
                                modBC = (ModalidadeBaseCalculo?)ICMSItem.nig_modalidadebc,
                                orig = (OrigemMercadoria)ICMSItem.nig_origemmercadoria,
                                pDif = ICMSItem.nig_percicmsdiferimento,
                                pICMS = ICMSItem.nig_percicms,
                                pRedBC = ICMSItem.nig_percreducaobc,
                                vBC = ICMSItem.nig_valorbc,
                                vICMS = ((decimal)ICMSItem.nig_valoricms) - ((decimal)ICMSItem.nig_valoricmsdiferimento),
                                vICMSDif = ICMSItem.nig_valoricmsdiferimento,
                                vICMSOp = ICMSItem.nig_valoricmsoperacao,

                                pFCP = fcpItem.nif_pfcp,
                                vBCFCP = fcpItem.nif_vbcfcp,
                                vFCP = fcpItem.nif_vfcp
                            };

                            tiposICMS = ICMS51;

                            break;

                        case "60":
                            // For ICMS 60, the branch depends on ntf_consumidorfinal. When it is
                            // 0, the values withheld earlier are reported as stored. Otherwise the
                            // withheld fields are zeroed, and the same stored base, rate and value
                            // are moved into the "effective" fields instead.
                            if (notaFiscal.ntf_consumidorfinal == 0)
                            {
                                ICMS60 ICMS60 = new ICMS60()
                                {
                                    CST = Csticms.Cst60
                                };
                                ICMS60.orig = (OrigemMercadoria)ICMSItem.nig_origemmercadoria;
                                // When ntf_consumidorfinal is 0, a null withheld base or value
                                // becomes 0 through Convert.ToDecimal. pST and vICMSSubstituto are
                                // copied as nullable values.
                                ICMS60.vBCSTRet = Convert.ToDecimal(ICMSItem.nig_valorbcicmsstretido);
                                ICMS60.vICMSSTRet = Convert.ToDecimal(ICMSItem.nig_valoricmsstretido);
                                ICMS60.pST = ICMSItem.nig_aliquotaicmsstretido;

                                // Both branches of CST 60 send the withheld ST FCP rate, base and
                                // value, taken from the FCP row's withheld fields.
                                ICMS60.pFCPSTRet = fcpItem.nif_pfcpret;
                                ICMS60.vBCFCPSTRet = fcpItem.nif_vbcfcpret;
                                ICMS60.vICMSSubstituto = ICMSItem.nig_valoricmssubstituto;

                                ICMS60.vFCPSTRet = fcpItem.nif_vfcpret;
                                tiposICMS = ICMS60;
                            }
                            else
                            {
                                ICMS60 ICMS60 = new ICMS60()
                                {
                                    CST = Csticms.Cst60
                                };
                                ICMS60.orig = (OrigemMercadoria)ICMSItem.nig_origemmercadoria;
                                ICMS60.vBCSTRet = Decimal.Zero;
                                ICMS60.vICMSSTRet = Decimal.Zero;
                                ICMS60.pST = Decimal.Zero;

                                ICMS60.pFCPSTRet = fcpItem.nif_pfcpret;
                                ICMS60.vBCFCPSTRet = fcpItem.nif_vbcfcpret;
                                ICMS60.vICMSSubstituto = Decimal.Zero;

                                ICMS60.vFCPSTRet = fcpItem.nif_vfcpret;

                                // In this branch the reduction of the effective base is always
                                // reported as 0. vBCEfet passes through Convert.ToDecimal, so a
                                // null withheld base becomes 0, while the effective rate and value
                                // stay nullable.
                                ICMS60.pRedBCEfet = Decimal.Zero;
                                ICMS60.vBCEfet = Convert.ToDecimal(ICMSItem.nig_valorbcicmsstretido);
                                ICMS60.pICMSEfet = ICMSItem.nig_aliquotaicmsstretido;
                                ICMS60.vICMSEfet = ICMSItem.nig_valoricmsstretido;

                                tiposICMS = ICMS60;
                            }
                            break;

                        case "70":
                            // CST 70 carries own ICMS, a reduced base, ST and both FCP sets. Its
                            // two variants again differ only in the relief reason and amount.
                            // Unlike CST 10, pMVAST and pRedBCST are converted to decimal here.
                            if (string.IsNullOrEmpty(Convert.ToString(ICMSItem.nig_valoricmsdesonerado)) || ICMSItem.nig_valoricmsdesonerado == 0)
                            {
                                ICMS70 ICMS70 = new ICMS70()
                                {
                                    CST = Csticms.Cst70
                                };
                                if (ICMSItem.nig_modalidadebc != null)
                                    ICMS70.modBC = (ModalidadeBaseCalculo?)ICMSItem.nig_modalidadebc;
                                if (ICMSItem.nig_modalidadebcst != null)
                                    ICMS70.modBCST = (ModalidadeBaseCalculoST?)ICMSItem.nig_modalidadebcst;
                                ICMS70.orig = (OrigemMercadoria)ICMSItem.nig_origemmercadoria;
                                if (ICMSItem.nig_percicms != null)
                                    ICMS70.pICMS = Convert.ToDecimal(ICMSItem.nig_percicms);
                                if (ICMSItem.nig_percicmsst != null)
                                    ICMS70.pICMSST = Convert.ToDecimal(ICMSItem.nig_percicmsst);
                                if (ICMSItem.nig_percmvast != null)
                                    ICMS70.pMVAST = Convert.ToDecimal(ICMSItem.nig_percmvast);
                                if (ICMSItem.nig_percreducaobc != null)
                                    ICMS70.pRedBC = Convert.ToDecimal(ICMSItem.nig_percreducaobc);
                                if (ICMSItem.nig_percreducaobcst != null)
                                    ICMS70.pRedBCST = Convert.ToDecimal(ICMSItem.nig_percreducaobcst);
                                if (ICMSItem.nig_valorbc != null)
                                    ICMS70.vBC = Convert.ToDecimal(ICMSItem.nig_valorbc);
                                if (ICMSItem.nig_valorbcst != null)
                                    ICMS70.vBCST = Convert.ToDecimal(ICMSItem.nig_valorbcst);
                                if (ICMSItem.nig_valoricms != null)
                                    ICMS70.vICMS = Convert.ToDecimal(ICMSItem.nig_valoricms);
                                if (ICMSItem.nig_valoricmsst != null)
                                    ICMS70.vICMSST = Convert.ToDecimal(ICMSItem.nig_valoricmsst);

                                ICMS70.pFCP = fcpItem.nif_pfcp;
                                ICMS70.vBCFCP = fcpItem.nif_vbcfcp;
                                ICMS70.vFCP = fcpItem.nif_vfcp;
                                ICMS70.pFCPST = fcpItem.nif_pfcp;
                                ICMS70.vBCFCPST = fcpItem.nif_vbcfcpst;
                                ICMS70.vFCPST = fcpItem.nif_vfcpst;
                                tiposICMS = ICMS70;
                            }
                            else
                            {
                                ICMS70 ICMS70 = new ICMS70()
                                {
                                    CST = Csticms.Cst70
                                };
                                if (ICMSItem.nig_modalidadebc != null)
                                    ICMS70.modBC = (ModalidadeBaseCalculo?)ICMSItem.nig_modalidadebc;
                                if (ICMSItem.nig_modalidadebcst != null)
                                    ICMS70.modBCST = (ModalidadeBaseCalculoST?)ICMSItem.nig_modalidadebcst;
                                if (ICMSItem.nig_motivodesoneracao != null)
                                    ICMS70.motDesICMS = (MotivoDesoneracao?)ICMSItem.nig_motivodesoneracao;
                                ICMS70.orig = (OrigemMercadoria)ICMSItem.nig_origemmercadoria;
                                if (ICMSItem.nig_percicms != null)
                                    ICMS70.pICMS = Convert.ToDecimal(ICMSItem.nig_percicms);
                                if (ICMSItem.nig_percicmsst != null)
                                    ICMS70.pICMSST = Convert.ToDecimal(ICMSItem.nig_percicmsst);
                                if (ICMSItem.nig_percmvast != null)
                                    ICMS70.pMVAST = Convert.ToDecimal(ICMSItem.nig_percmvast);
                                if (ICMSItem.nig_percreducaobc != null)
                                    ICMS70.pRedBC = Convert.ToDecimal(ICMSItem.nig_percreducaobc);
                                if (ICMSItem.nig_percreducaobcst != null)
                                    ICMS70.pRedBCST = Convert.ToDecimal(ICMSItem.nig_percreducaobcst);
                                if (ICMSItem.nig_valorbc != null)
                                    ICMS70.vBC = Convert.ToDecimal(ICMSItem.nig_valorbc);
                                if (ICMSItem.nig_valorbcst != null)
                                    ICMS70.vBCST = Convert.ToDecimal(ICMSItem.nig_valorbcst);
                                if (ICMSItem.nig_valoricms != null)
                                    ICMS70.vICMS = Convert.ToDecimal(ICMSItem.nig_valoricms);
                                if (ICMSItem.nig_valoricmsdesonerado != null)
                                    ICMS70.vICMSDeson = ICMSItem.nig_valoricmsdesonerado;
                                if (ICMSItem.nig_valoricmsst != null)
                                    ICMS70.vICMSST = Convert.ToDecimal(ICMSItem.nig_valoricmsst);

                                ICMS70.pFCP = fcpItem.nif_pfcp;
                                ICMS70.vBCFCP = fcpItem.nif_vbcfcp;
                                ICMS70.vFCP = fcpItem.nif_vfcp;
                                ICMS70.pFCPST = fcpItem.nif_pfcp;
                                ICMS70.vBCFCPST = fcpItem.nif_vbcfcpst;
                                ICMS70.vFCPST = fcpItem.nif_vfcpst;
                                tiposICMS = ICMS70;
                            }

                            break;

                        case "90":
                            // CST 90 sets the same fields as CST 70 in both variants, using the
                            // same relief test to choose between them.
                            if (string.IsNullOrEmpty(Convert.ToString(ICMSItem.nig_valoricmsdesonerado)) || ICMSItem.nig_valoricmsdesonerado == 0)
                            {
                                ICMS90 ICMS90 = new ICMS90()
                                {
                                    CST = Csticms.Cst90
                                };
                                if (ICMSItem.nig_modalidadebc != null)
                                    ICMS90.modBC = (ModalidadeBaseCalculo?)ICMSItem.nig_modalidadebc;
                                if (ICMSItem.nig_modalidadebcst != null)
                                    ICMS90.modBCST = (ModalidadeBaseCalculoST?)ICMSItem.nig_modalidadebcst;
                                ICMS90.orig = (OrigemMercadoria)ICMSItem.nig_origemmercadoria;
                                if (ICMSItem.nig_percicms != null)
                                    ICMS90.pICMS = Convert.ToDecimal(ICMSItem.nig_percicms);
                                if (ICMSItem.nig_percicmsst != null)
                                    ICMS90.pICMSST = Convert.ToDecimal(ICMSItem.nig_percicmsst);
                                if (ICMSItem.nig_percmvast != null)
                                    ICMS90.pMVAST = Convert.ToDecimal(ICMSItem.nig_percmvast);
                                if (ICMSItem.nig_percreducaobc != null)
                                    ICMS90.pRedBC = Convert.ToDecimal(ICMSItem.nig_percreducaobc);
                                if (ICMSItem.nig_percreducaobcst != null)
                                    ICMS90.pRedBCST = Convert.ToDecimal(ICMSItem.nig_percreducaobcst);
                                if (ICMSItem.nig_valorbc != null)
                                    ICMS90.vBC = Convert.ToDecimal(ICMSItem.nig_valorbc);
                                if (ICMSItem.nig_valorbcst != null)
                                    ICMS90.vBCST = Convert.ToDecimal(ICMSItem.nig_valorbcst);
                                if (ICMSItem.nig_valoricms != null)
                                    ICMS90.vICMS = Convert.ToDecimal(ICMSItem.nig_valoricms);
                                if (ICMSItem.nig_valoricmsst != null)
                                    ICMS90.vICMSST = Convert.ToDecimal(ICMSItem.nig_valoricmsst);

                                ICMS90.pFCP = fcpItem.nif_pfcp;
                                ICMS90.vBCFCP = fcpItem.nif_vbcfcp;
                                ICMS90.vFCP = fcpItem.nif_vfcp;
                                ICMS90.pFCPST = fcpItem.nif_pfcp;
                                ICMS90.vBCFCPST = fcpItem.nif_vbcfcpst;
                                ICMS90.vFCPST = fcpItem.nif_vfcpst;
                                tiposICMS = ICMS90;
                            }
                            else
                            {
                                ICMS90 ICMS90 = new ICMS90()
                                {
                                    CST = Csticms.Cst90
                                };
                                if (ICMSItem.nig_modalidadebc != null)
                                    ICMS90.modBC = (ModalidadeBaseCalculo?)ICMSItem.nig_modalidadebc;
                                if (ICMSItem.nig_modalidadebcst != null)
                                    ICMS90.modBCST = (ModalidadeBaseCalculoST?)ICMSItem.nig_modalidadebcst;
                                if (ICMSItem.nig_motivodesoneracao != null)
                                    ICMS90.motDesICMS = (MotivoDesoneracao?)ICMSItem.nig_motivodesoneracao;
                                ICMS90.orig = (OrigemMercadoria)ICMSItem.nig_origemmercadoria;
                                if (ICMSItem.nig_percicms != null)
                                    ICMS90.pICMS = Convert.ToDecimal(ICMSItem.nig_percicms);
                                if (ICMSItem.nig_percicmsst != null)
                                    ICMS90.pICMSST = Convert.ToDecimal(ICMSItem.nig_percicmsst);
                                if (ICMSItem.nig_percmvast != null)
                                    ICMS90.pMVAST = Convert.ToDecimal(ICMSItem.nig_percmvast);
                                if (ICMSItem.nig_percreducaobc != null)
                                    ICMS90.pRedBC = Convert.ToDecimal(ICMSItem.nig_percreducaobc);
                                if (ICMSItem.nig_percreducaobcst != null)
                                    ICMS90.pRedBCST = Convert.ToDecimal(ICMSItem.nig_percreducaobcst);
                                if (ICMSItem.nig_valorbc != null)
                                    ICMS90.vBC = Convert.ToDecimal(ICMSItem.nig_valorbc);
                                if (ICMSItem.nig_valorbcst != null)
                                    ICMS90.vBCST = Convert.ToDecimal(ICMSItem.nig_valorbcst);
                                if (ICMSItem.nig_valoricms != null)
                                    ICMS90.vICMS = Convert.ToDecimal(ICMSItem.nig_valoricms);
                                if (ICMSItem.nig_valoricmsdesonerado != null)
                                    ICMS90.vICMSDeson = Convert.ToDecimal(ICMSItem.nig_valoricmsdesonerado);
                                if (ICMSItem.nig_valoricmsst != null)
                                    ICMS90.vICMSST = Convert.ToDecimal(ICMSItem.nig_valoricmsst);

                                ICMS90.pFCP = fcpItem.nif_pfcp;
                                ICMS90.vBCFCP = fcpItem.nif_vbcfcp;
                                ICMS90.vFCP = fcpItem.nif_vfcp;
                                ICMS90.pFCPST = fcpItem.nif_pfcp;
                                ICMS90.vBCFCPST = fcpItem.nif_vbcfcpst;
                                ICMS90.vFCPST = fcpItem.nif_vfcpst;
                                tiposICMS = ICMS90;

                            }
                            break;

                        case "ST":

                            // The "ST" code sends a fixed group with CST 00, national origin and
                            // every ST base and value at zero. It takes no values from ICMSItem.
                            tiposICMS = new ICMSST()
                            {
                                CST = Csticms.Cst00,

                                orig = OrigemMercadoria.Nacional,

                                vBCSTDest = Decimal.Zero,
                                vBCSTRet = Decimal.Zero,
                                vICMSSTDest = Decimal.Zero,
                                vICMSSTRet = Decimal.Zero
                            };

                            break;
                    }
                }
                else if (empresa.emp_regimetributario == 1)
                {
                    // In this regime the ICMS data comes from NfItemIcmsSimples and is keyed by a
                    // three-character CSOSN. ICMSItemSimples must not be null. Relieved ICMS
                    // always adds 0 here, and any other regime code adds no ICMS totals at all.
                    _icmsTot.vBC += ICMSItemSimples.nis_valorbcicms.CheckDecimal();
                    _icmsTot.vBCST += ICMSItemSimples.nis_valorbcst.CheckDecimal();
                    _icmsTot.vDesc += Convert.ToDecimal(item.nfi_valordesconto);
                    _icmsTot.vFrete += item.nfi_valorfrete.CheckDecimal();
                    _icmsTot.vICMS += ICMSItemSimples.nis_valoricms.CheckDecimal();
                    _icmsTot.vICMSDeson += 0;
                    _icmsTot.vICMSUFDest += Convert.ToDecimal(null);
                    _icmsTot.vICMSUFRemet += Convert.ToDecimal(null);
                    _icmsTot.vII += 0;
                    _icmsTot.vIPI += 0;
                    // vProd in this branch uses the same unit price times quantity as in regime 3.
                    _icmsTot.vProd += (Convert.ToDecimal(item.nfi_valorunitario) * item.nfi_qtde);

                    // A null ST amount counts as zero, so it can be used in the invoice total. The
                    // invoice total follows the same formula as regime 3.
                    var nis_valoricmsst = ICMSItemSimples.nis_valoricmsst != null ? ICMSItemSimples.nis_valoricmsst : Decimal.Zero;

                    _icmsTot.vSeg += item.nfi_valorseguro.CheckDecimal();
                    // For example, 3 × 12.50 = 37.50. Add 0 other charges and 4.00 ST, subtract a
                    // 2.50 discount, then add 1.00 freight and 0 insurance: 40.00 is added to vNF.
                    _icmsTot.vNF += (Convert.ToDecimal(item.nfi_valorunitario) * item.nfi_qtde) + Convert.ToDecimal(item.nfi_valoroutros) + nis_valoricmsst.Value - Convert.ToDecimal(item.nfi_valordesconto) + item.nfi_valorfrete.CheckDecimal() + item.nfi_valorseguro.CheckDecimal();
                    _icmsTot.vOutro += Convert.ToDecimal(item.nfi_valoroutros);
                    // vST receives the same null-as-zero ST amount that went into vNF.
                    _icmsTot.vST += ICMSItemSimples.nis_valoricmsst != null ? ICMSItemSimples.nis_valoricmsst.Value : decimal.Zero;

                    // The CSOSN is matched as exact three-character text. A code that matches no
                    // case leaves tiposICMS null, while the totals above have already been added.
                    switch (ICMSItemSimples.nis_csosn)
                    {
                        case "101":
                            // In the Simples groups, a null credit rate or credit value is sent as
                            // an explicit 0 rather than left at the group's default.
                            ICMSSN101 ICMSSN101 = new ICMSSN101()
                            {
                                CSOSN = Csosnicms.Csosn101,
                                orig = (OrigemMercadoria)ICMSItemSimples.nis_origemmercadoria,
                                pCredSN = ICMSItemSimples.nis_perccreditosn != null ? ICMSItemSimples.nis_perccreditosn.Value : decimal.Zero,
                                vCredICMSSN = ICMSItemSimples.nis_valorcreditoicmssn != null ? ICMSItemSimples.nis_valorcreditoicmssn.Value : decimal.Zero
                            };

                            tiposICMS = ICMSSN101;
                            break;

                        case "102":
                        case "103":
                        case "300":
                        case "400":
                            // CSOSNs 102, 103, 300 and 400 share one group. The CSOSN text is
                            // parsed into the enum, so the enum's numeric values must equal the
                            // codes.
                            ICMSSN102 ICMSSN102 = new ICMSSN102()
                            {
                                CSOSN = (Csosnicms)Int32.Parse(ICMSItemSimples.nis_csosn),
                                orig = (OrigemMercadoria)ICMSItemSimples.nis_origemmercadoria
                            };

                            tiposICMS = ICMSSN102;

                            break;

                        case "201":
                            // CSOSN 201 carries both the credit pair and the ST fields. A null ST
                            // rate, base or value becomes 0, while pMVAST and pRedBCST are copied
                            // as nullable. As with CST 10, the ST FCP rate is read from nif_pfcp.
                            ICMSSN201 ICMSSN201 = new ICMSSN201()
                            {
                                CSOSN = Csosnicms.Csosn201,
                                modBCST = (ModalidadeBaseCalculoST?)ICMSItemSimples.nis_modalidadebcst,
                                orig = (OrigemMercadoria)ICMSItemSimples.nis_origemmercadoria,
                                pCredSN = ICMSItemSimples.nis_perccreditosn != null ? ICMSItemSimples.nis_perccreditosn.Value : decimal.Zero,
                                pICMSST = ICMSItemSimples.nis_percicmsst != null ? ICMSItemSimples.nis_percicmsst.Value : decimal.Zero,
                                pMVAST = ICMSItemSimples.nis_percmvast,
                                pRedBCST = ICMSItemSimples.nis_percreducaobcst,
                                vBCST = ICMSItemSimples.nis_valorbcst != null ? ICMSItemSimples.nis_valorbcst.Value : decimal.Zero,
                                vCredICMSSN = ICMSItemSimples.nis_valorcreditoicmssn != null ? ICMSItemSimples.nis_valorcreditoicmssn.Value : decimal.Zero,
                                vICMSST = ICMSItemSimples.nis_valoricmsst != null ? ICMSItemSimples.nis_valoricmsst.Value : decimal.Zero,

                                pFCPST = fcpItem.nif_pfcp,
                                vBCFCPST = fcpItem.nif_vbcfcpst,
                                vFCPST = fcpItem.nif_vfcpst
                            };

                            tiposICMS = ICMSSN201;

                            break;

                        case "202":
                        case "203":
                            // CSOSNs 202 and 203 share one group. The parsed code sets the CSOSN,
                            // so "202" gives member value 202 and "203" gives 203. Unlike 201,
                            // this group carries no credit fields.
                            ICMSSN202 ICMSSN202 = new ICMSSN202()
                            {
                                CSOSN = (Csosnicms)Int32.Parse(ICMSItemSimples.nis_csosn),
                                modBCST = (ModalidadeBaseCalculoST?)ICMSItemSimples.nis_modalidadebcst,
                                orig = (OrigemMercadoria)ICMSItemSimples.nis_origemmercadoria,
                                pICMSST = ICMSItemSimples.nis_percicmsst != null ? ICMSItemSimples.nis_percicmsst.Value : decimal.Zero,
                                pMVAST = ICMSItemSimples.nis_percmvast,
                                pRedBCST = ICMSItemSimples.nis_percreducaobcst,
                                vBCST = ICMSItemSimples.nis_valorbcst != null ? ICMSItemSimples.nis_valorbcst.Value : decimal.Zero,
                                vICMSST = ICMSItemSimples.nis_valoricmsst != null ? ICMSItemSimples.nis_valoricmsst.Value : decimal.Zero,

                                pFCPST = fcpItem.nif_pfcp,
                                vBCFCPST = fcpItem.nif_vbcfcpst,
                                vFCPST = fcpItem.nif_vfcpst
                            };

                            tiposICMS = ICMSSN202;

                            break;

                        case "500":
                            // The CSOSN 500 group follows the same split as ICMS 60. When
                            // ntf_consumidorfinal is 0, the withheld values are sent. Otherwise
                            // the stored withheld base, rate and value are sent as effective
                            // values, and the withheld fields are left unset.
                            if (notaFiscal.ntf_consumidorfinal == 0)
                            {
                                // When ntf_consumidorfinal is 0, a null withheld base or value
                                // becomes 0, while pST and vICMSSubstituto stay nullable. The same
                                // field splits the ICMS 60 case.
                                ICMSSN500 ICMSSN500 = new ICMSSN500
                                {
                                    CSOSN = Csosnicms.Csosn500,
                                    orig = (OrigemMercadoria)ICMSItemSimples.nis_origemmercadoria,
                                    vBCSTRet = ICMSItemSimples.nis_valorbcstretido != null ? ICMSItemSimples.nis_valorbcstretido.Value : decimal.Zero,
                                    vICMSSTRet = ICMSItemSimples.nis_valoricmsstretido != null ? ICMSItemSimples.nis_valoricmsstretido.Value : decimal.Zero,

                                    pFCPSTRet = fcpItem.nif_pfcpret,
                                    vBCFCPSTRet = fcpItem.nif_vbcfcpret,
                                    vFCPSTRet = fcpItem.nif_vfcpret,

                                    pST = ICMSItemSimples.nis_aliquotaicmsstretido,
                                    vICMSSubstituto = ICMSItemSimples.nis_valoricmssubstituto,
                                };

                                tiposICMS = ICMSSN500;
                            }
                            else
                            {
                                // Unlike the ICMS 60 branch, no effective-base reduction is set
                                // here and the withheld fields are not zeroed. The effective base,
                                // rate and value are copied as nullable values.
                                ICMSSN500 ICMSSN500 = new ICMSSN500
                                {
                                    CSOSN = Csosnicms.Csosn500,
                                    orig = (OrigemMercadoria)ICMSItemSimples.nis_origemmercadoria,

                                    pFCPSTRet = fcpItem?.nif_pfcpret,
                                    vBCFCPSTRet = fcpItem?.nif_vbcfcpret,
                                    vFCPSTRet = fcpItem?.nif_vfcpret,

                                    vBCEfet = ICMSItemSimples.nis_valorbcstretido,
                                    pICMSEfet = ICMSItemSimples.nis_aliquotaicmsstretido,
                                    vICMSEfet = ICMSItemSimples.nis_valoricmsstretido
                                };

                                tiposICMS = ICMSSN500;
                            }
                            break;

                        case "900":
                            // CSOSN 900 sets every rate, base and value field and turns each null
                            // into 0. Only modBC, modBCST and the FCP fields stay nullable.
                            ICMSSN900 ICMSSN900 = new ICMSSN900
                            {
                                CSOSN = Csosnicms.Csosn900,
                                modBC = (ModalidadeBaseCalculo?)ICMSItemSimples.nis_modalidadebc,
                                modBCST = (ModalidadeBaseCalculoST?)ICMSItemSimples.nis_modalidadebcst,
                                orig = (OrigemMercadoria)ICMSItemSimples.nis_origemmercadoria,
                                pCredSN = ICMSItemSimples.nis_perccreditosn != null ? ICMSItemSimples.nis_perccreditosn.Value : decimal.Zero,
                                pICMS = ICMSItemSimples.nis_percicms != null ? ICMSItemSimples.nis_percicms.Value : decimal.Zero,
                                pICMSST = ICMSItemSimples.nis_percicmsst != null ? ICMSItemSimples.nis_percicmsst.Value : decimal.Zero,
                                pMVAST = ICMSItemSimples.nis_percmvast != null ? ICMSItemSimples.nis_percmvast.Value : decimal.Zero,
                                pRedBC = ICMSItemSimples.nis_percreducaobcicms != null ? ICMSItemSimples.nis_percreducaobcicms.Value : decimal.Zero,
                                pRedBCST = ICMSItemSimples.nis_percreducaobcst != null ? ICMSItemSimples.nis_percreducaobcst.Value : decimal.Zero,
                                vBC = ICMSItemSimples.nis_valorbcicms != null ? ICMSItemSimples.nis_valorbcicms.Value : decimal.Zero,
                                vBCST = ICMSItemSimples.nis_valorbcst != null ? ICMSItemSimples.nis_valorbcst.Value : decimal.Zero,
                                vCredICMSSN = ICMSItemSimples.nis_valorcreditoicmssn != null ? ICMSItemSimples.nis_valorcreditoicmssn.Value : decimal.Zero,
                                vICMS = ICMSItemSimples.nis_valoricms != null ? ICMSItemSimples.nis_valoricms.Value : decimal.Zero,
                                vICMSST = ICMSItemSimples.nis_valoricmsst != null ? ICMSItemSimples.nis_valoricmsst.Value : decimal.Zero,

                                pFCPST = fcpItem.nif_pfcp,
                                vBCFCPST = fcpItem.nif_vbcfcpst,
                                vFCPST = fcpItem.nif_vfcpst
                            };

                            tiposICMS = ICMSSN900;
                            break;
                    }

                }

                // PIS and PISBasico are new for each item. PISBasico is what gets attached through
                // the wrapper at the end.
                PIS PIS = new PIS();
                PISBasico PISBasico = null;

                // When an item has no PIS row, 0 is added to the PIS total and a PISOutr group
                // with CST 99 and zero values is sent.
                var PISItem = NfItemPisRepository.Buscar(pi => pi.nfi_id == codigoItem);
                if (PISItem != null)
                {
                    // The PIS total adds nps_valorpis for any row, whatever its CST. For example,
                    // a row with CST 04 and value 1.65 adds 1.65 to vPIS, while its PISNT group
                    // sends no value.
                    _icmsTot.vPIS += PISItem.nps_valorpis != null ? PISItem.nps_valorpis.Value : decimal.Zero;
                }
                else
                {
                    _icmsTot.vPIS += (0);
                }
                // These two additions leave vIPI and vII unchanged. The IPI total grows only in
                // the IPI step further down.
                _icmsTot.vIPI += 0;
                _icmsTot.vII += 0;

                if (PISItem != null)
                {
                    // The PIS CST text picks the group. Codes 01 and 02 take the rate group, codes
                    // 04 to 09 the non-taxed group, and the listed other codes PISOutr. A code
                    // that matches no case leaves PISBasico null.
                    switch (PISItem.nps_cstpis)
                    {
                        case "01":
                        case "02":
                            PISAliq PISAliq = new PISAliq()
                            {
                                CST = (CSTPIS)Int32.Parse(PISItem.nps_cstpis),
                                vBC = PISItem.nps_valorbcpis != null ? PISItem.nps_valorbcpis.Value : decimal.Zero,
                                pPIS = PISItem.nps_percpis != null ? PISItem.nps_percpis.Value : decimal.Zero,
                                vPIS = PISItem.nps_valorpis != null ? PISItem.nps_valorpis.Value : decimal.Zero
                            };
                            PISBasico = PISAliq;

                            break;

                        case "04":
                        case "05":
                        case "06":
                        case "07":
                        case "08":
                        case "09":
                            // The non-taxed group carries only the CST, parsed the same way. The
                            // row's base, rate and value are not sent.
                            PISNT PISNT = new PISNT()
                            {
                                CST = (CSTPIS)Int32.Parse(PISItem.nps_cstpis)
                            };
                            PISBasico = PISNT;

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
                            // Code 49 is the starting value. Each following test replaces it with
                            // the enum member for the exact code, so every listed code ends up as
                            // its own member.
                            CSTPIS CSTPISOutr = CSTPIS.pis49;
                            if (PISItem.nps_cstpis == "50")
                            {
                                CSTPISOutr = CSTPIS.pis50;
                            }
                            if (PISItem.nps_cstpis == "51")
                            {
                                CSTPISOutr = CSTPIS.pis51;
                            }
                            if (PISItem.nps_cstpis == "52")
                            {
                                CSTPISOutr = CSTPIS.pis52;
                            }
                            if (PISItem.nps_cstpis == "53")
                            {
                                CSTPISOutr = CSTPIS.pis53;
                            }
                            if (PISItem.nps_cstpis == "54")
                            {
                                CSTPISOutr = CSTPIS.pis54;
                            }
                            if (PISItem.nps_cstpis == "55")
                            {
                                CSTPISOutr = CSTPIS.pis55;
                            }
                            if (PISItem.nps_cstpis == "56")
                            {
                                CSTPISOutr = CSTPIS.pis56;
                            }
                            if (PISItem.nps_cstpis == "60")
                            {
                                CSTPISOutr = CSTPIS.pis60;
                            }
                            if (PISItem.nps_cstpis == "61")
                            {
                                CSTPISOutr = CSTPIS.pis61;
                            }
                            if (PISItem.nps_cstpis == "62")
                            {
                                CSTPISOutr = CSTPIS.pis62;
                            }
                            if (PISItem.nps_cstpis == "63")
                            {
                                CSTPISOutr = CSTPIS.pis63;
                            }
                            if (PISItem.nps_cstpis == "64")
                            {
                                CSTPISOutr = CSTPIS.pis64;
                            }
                            if (PISItem.nps_cstpis == "65")
                            {
                                CSTPISOutr = CSTPIS.pis65;
                            }
                            if (PISItem.nps_cstpis == "66")
                            {
                                CSTPISOutr = CSTPIS.pis66;
                            }
                            if (PISItem.nps_cstpis == "67")
                            {
                                CSTPISOutr = CSTPIS.pis67;
                            }
                            if (PISItem.nps_cstpis == "70")
                            {
                                CSTPISOutr = CSTPIS.pis70;
                            }
                            if (PISItem.nps_cstpis == "71")
                            {
                                CSTPISOutr = CSTPIS.pis71;
                            }
                            if (PISItem.nps_cstpis == "72")
                            {
                                CSTPISOutr = CSTPIS.pis72;
                            }
                            if (PISItem.nps_cstpis == "73")
                            {
                                CSTPISOutr = CSTPIS.pis73;
                            }
                            if (PISItem.nps_cstpis == "74")
                            {
                                CSTPISOutr = CSTPIS.pis74;
                            }
                            if (PISItem.nps_cstpis == "75")
                            {
                                CSTPISOutr = CSTPIS.pis75;
                            }
                            if (PISItem.nps_cstpis == "98")
                            {
                                CSTPISOutr = CSTPIS.pis98;
                            }
                            if (PISItem.nps_cstpis == "99")
                            {
                                CSTPISOutr = CSTPIS.pis99;
                            }

                            // Base, rate and value are sent as stored, with each null as 0. For
                            // example, a stored base of 100, rate 1.65 and value 1.65 is sent
                            // exactly so; nothing is recalculated here.
                            PISOutr PISOutr = new PISOutr()
                            {
                                CST = CSTPISOutr,
                                vBC = PISItem.nps_valorbcpis != null ? PISItem.nps_valorbcpis.Value : decimal.Zero,
                                pPIS = PISItem.nps_percpis != null ? PISItem.nps_percpis.Value : decimal.Zero,
                                vPIS = PISItem.nps_valorpis != null ? PISItem.nps_valorpis.Value : decimal.Zero
                            };

                            PISBasico = PISOutr;

                            break;
                    }
                }
                else
                {
                    // With no PIS row, CST 99 is sent with explicit zeros. Every item thus gets a
                    // PIS group, unless a row exists whose CST matches no case.
                    var CSTPISOutr = CSTPIS.pis99;
                    PISOutr PISOutr = new PISOutr()
                    {
                        CST = CSTPISOutr,
                        vBC = 0,
                        pPIS = 0,
                        vPIS = 0
                    };
                    PISBasico = PISOutr;
                }

                COFINS COFINS = new COFINS();
                COFINSBasico COFINSBasico = null;

                // COFINS is handled like PIS. A missing row adds nothing to the total and sends a
                // CST 99 group with zero values. An unknown CST leaves COFINSBasico null.
                var COFINSItem = NfItemCofinsRepository.Buscar(co => co.nfi_id == codigoItem);
                if (COFINSItem != null)
                {
                    // The COFINS total is added before the CST switch. A row with an unmatched CST
                    // therefore still adds its value, while its group stays null.
                    _icmsTot.vCOFINS += COFINSItem.nco_valorcofins != null ? COFINSItem.nco_valorcofins.Value : decimal.Zero;
                    switch (COFINSItem.nco_cstcofins)
                    {
                        case "01":
                        case "02":
                            COFINSAliq COFINSAliq = new COFINSAliq()
                            {
                                CST = (CSTCOFINS)Int32.Parse(COFINSItem.nco_cstcofins),
                                vBC = COFINSItem.nco_valorbccofins != null ? COFINSItem.nco_valorbccofins.Value : decimal.Zero,
                                pCOFINS = COFINSItem.nco_perccofins != null ? COFINSItem.nco_perccofins.Value : decimal.Zero,
                                vCOFINS = COFINSItem.nco_valorcofins != null ? COFINSItem.nco_valorcofins.Value : decimal.Zero
                            };
                            COFINSBasico = COFINSAliq;
                            break;

                        case "04":
                        case "05":
                        case "06":
                        case "07":
                        case "08":
                        case "09":
                            COFINSNT COFINSNT = new COFINSNT()
                            {
                                CST = (CSTCOFINS)Int32.Parse(COFINSItem.nco_cstcofins)
                            };
                            COFINSBasico = COFINSNT;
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
                            // As with PIS, each listed code replaces the starting value 49 with
                            // its own member.
                            CSTCOFINS CSTCOFINSOutr = CSTCOFINS.cofins49;
                            if (COFINSItem.nco_cstcofins == "50")
                            {
                                CSTCOFINSOutr = CSTCOFINS.cofins50;
                            }
                            if (COFINSItem.nco_cstcofins == "51")
                            {
                                CSTCOFINSOutr = CSTCOFINS.cofins51;
                            }
                            if (COFINSItem.nco_cstcofins == "52")
                            {
                                CSTCOFINSOutr = CSTCOFINS.cofins52;
                            }
                            if (COFINSItem.nco_cstcofins == "53")
                            {
                                CSTCOFINSOutr = CSTCOFINS.cofins53;
                            }
                            if (COFINSItem.nco_cstcofins == "54")
                            {
                                CSTCOFINSOutr = CSTCOFINS.cofins54;
                            }
                            if (COFINSItem.nco_cstcofins == "55")
                            {
                                CSTCOFINSOutr = CSTCOFINS.cofins55;
                            }
                            if (COFINSItem.nco_cstcofins == "56")
                            {
                                CSTCOFINSOutr = CSTCOFINS.cofins56;
                            }
                            if (COFINSItem.nco_cstcofins == "60")
                            {
                                CSTCOFINSOutr = CSTCOFINS.cofins60;
                            }
                            if (COFINSItem.nco_cstcofins == "61")
                            {
                                CSTCOFINSOutr = CSTCOFINS.cofins61;
                            }
                            if (COFINSItem.nco_cstcofins == "62")
                            {
                                CSTCOFINSOutr = CSTCOFINS.cofins62;
                            }
                            if (COFINSItem.nco_cstcofins == "62")
                            {
                                CSTCOFINSOutr = CSTCOFINS.cofins62;
                            }
                            if (COFINSItem.nco_cstcofins == "63")
                            {
                                CSTCOFINSOutr = CSTCOFINS.cofins63;
                            }
                            if (COFINSItem.nco_cstcofins == "64")
                            {
                                CSTCOFINSOutr = CSTCOFINS.cofins64;
                            }
                            if (COFINSItem.nco_cstcofins == "65")
                            {
                                CSTCOFINSOutr = CSTCOFINS.cofins65;
                            }
                            if (COFINSItem.nco_cstcofins == "66")
                            {
                                CSTCOFINSOutr = CSTCOFINS.cofins66;
                            }
                            if (COFINSItem.nco_cstcofins == "67")
                            {
                                CSTCOFINSOutr = CSTCOFINS.cofins67;
                            }
                            if (COFINSItem.nco_cstcofins == "70")
                            {
                                CSTCOFINSOutr = CSTCOFINS.cofins70;
                            }
                            if (COFINSItem.nco_cstcofins == "71")
                            {
                                CSTCOFINSOutr = CSTCOFINS.cofins71;
                            }
                            if (COFINSItem.nco_cstcofins == "72")
                            {
                                CSTCOFINSOutr = CSTCOFINS.cofins72;
                            }
                            if (COFINSItem.nco_cstcofins == "73")
                            {
                                CSTCOFINSOutr = CSTCOFINS.cofins73;
                            }
                            if (COFINSItem.nco_cstcofins == "74")
                            {
                                CSTCOFINSOutr = CSTCOFINS.cofins74;
                            }
                            if (COFINSItem.nco_cstcofins == "75")
                            {
                                CSTCOFINSOutr = CSTCOFINS.cofins75;
                            }
                            if (COFINSItem.nco_cstcofins == "98")
                            {
                                CSTCOFINSOutr = CSTCOFINS.cofins98;
                            }
                            if (COFINSItem.nco_cstcofins == "99")
                            {
                                CSTCOFINSOutr = CSTCOFINS.cofins99;
                            }

                            // Values are sent as stored, with nulls as 0; nothing is recomputed
                            // from the base and the rate.
                            COFINSOutr COFINSOutr = new COFINSOutr()
                            {
                                CST = CSTCOFINSOutr,
                                vBC = COFINSItem.nco_valorbccofins != null ? COFINSItem.nco_valorbccofins.Value : decimal.Zero,
                                pCOFINS = COFINSItem.nco_perccofins != null ? COFINSItem.nco_perccofins.Value : decimal.Zero,
                                vCOFINS = COFINSItem.nco_valorcofins != null ? COFINSItem.nco_valorcofins.Value : decimal.Zero
                            };

                            COFINSBasico = COFINSOutr;

                            break;
                    }
                }
                else
                {
                    // An item with no COFINS row is handled like the PIS case: CST 99 with zero
                    // base, rate and value.
                    COFINSOutr COFINSOutr = new COFINSOutr
                    {
                        CST = CSTCOFINS.cofins99,
                        vBC = 0,
                        pCOFINS = 0,
                        vCOFINS = 0
                    };

                    COFINSBasico = COFINSOutr;
                }

                // This one IPI row leads to one of three outcomes: the returned-IPI group, the
                // regular IPI group, or no IPI data at all.
                var IPIItem = NfItemIpiRepository.Buscar(i => i.nfi_id == codigoItem);
                // Returned IPI is sent only when ntf_finalidade is 4 and the item's IPI value is
                // positive. It is added to both the invoice total and the returned IPI total.
                // Any other item with an IPI row carries the IPI group, added to the IPI and invoice totals.
                if (notaFiscal.ntf_finalidade == 4 && IPIItem != null)
                {
                    // When ntf_finalidade is 4 and the row's value is null or not positive, this
                    // inner test fails and the else-if below is not reached either. The item then
                    // carries no IPI data and adds nothing to vIPI, vIPIDevol or vNF.
                    if (IPIItem.npi_valoripi != null && IPIItem.npi_valoripi > 0)
                    {
                        IPIDevolvido ipiDevolvido = new IPIDevolvido
                        {
                            vIPIDevol = IPIItem.npi_valoripi != null ? IPIItem.npi_valoripi.Value : decimal.Zero
                        };

                        // The returned percentage is sent as 0 when it is null.
                        impostoDevol.pDevol = IPIItem.npi_percipidevolvido != null ? IPIItem.npi_percipidevolvido.Value : decimal.Zero;
                        impostoDevol.IPI = ipiDevolvido;

                        // The returned IPI goes into vNF and vIPIDevol, not into vIPI. For
                        // example, a returned IPI of 12 adds 12 to each of those two totals.
                        _icmsTot.vNF += ipiDevolvido.vIPIDevol;
                        _icmsTot.vIPIDevol += ipiDevolvido.vIPIDevol;

                        _det.impostoDevol = impostoDevol;
                    }
                }
                else if (IPIItem != null)
                {
                    // Convert.ToInt32 on the CST text returns 0 for null and throws on non-numeric
                    // text. The result is cast straight to the enum.
                    var cstIpi = (CSTIPI)Convert.ToInt32(IPIItem.npi_cstipi);
                    // CSTs 00, 49, 50 and 99 build the taxed group with base, rate and value. Any
                    // other CST, "53" for instance, builds the non-taxed group with only the CST.
                    // The test compares exact text, so "0" would take the non-taxed path.
                    Imposto.IPI = new IPI { cEnq = Convert.ToInt32(IPIItem.npi_codigoenquadramento), TipoIPI = new[] { "00", "49", "50", "99" }.Contains(IPIItem.npi_cstipi)
                        ? (IPIBasico)new IPITrib { CST = cstIpi, vBC = IPIItem.npi_valorbcipi, pIPI = IPIItem.npi_percaliquotaipi, vIPI = IPIItem.npi_valoripi.CheckDecimal() } : new IPINT { CST = cstIpi } };
                    // The regular IPI value is added to both vIPI and vNF. For example, an item
                    // with IPI 7 raises each by 7, on top of the vNF amount added in the regime
                    // branch.
                    _icmsTot.vIPI += IPIItem.npi_valoripi.CheckDecimal();
                    _icmsTot.vNF += IPIItem.npi_valoripi.CheckDecimal();
                }

                // The DIFAL technical standard is looked up once per item. The interstate ICMS
                // split is produced only after that standard's start date. The invoice must also
                // have ntf_tiponota 0, ntf_identificadordestino 2 and ntf_tipooperacao 1, and the
                // recipient must have no state registration number.
                var normaTecnicaSefazDifal = new NormaTecnicaSefazAppService(_contexto).Buscar("DIFAL.2022");

                if (normaTecnicaSefazDifal != null)
                {
                    // The start date counts as reached when it is earlier than or equal to the
                    // current local time. Reading NumeroInscricaoEstadual requires ntf_iedest
                    // itself to be set, or this test throws.
                    if (normaTecnicaSefazDifal.nts_datainicioproducao <= DateTime.Now.ToLocalTime()

                        //Nota de saida de venda
                        && notaFiscal.ntf_tiponota == 0
                        && notaFiscal.ntf_identificadordestino == 2
                        && notaFiscal.ntf_tipooperacao == 1


                        //Nota de consujmidor não contribuininte
                        && String.IsNullOrEmpty(notaFiscal.ntf_iedest.NumeroInscricaoEstadual))
                    {
                        //difal não for presencial, presencial na loja, pela internet, por telefone
                        if (tipoPresencaNota == 2 || tipoPresencaNota == 3)
                        {
                            // A missing DIFAL row leaves the item without an ICMSUFDest group and
                            // adds nothing to the three totals reset at the start. An existing row
                            // must have the FCP rate and FCP value filled in, because .Value
                            // throws on null.
                            var icmsDifalItem = NfItemDifalRepository.Buscar(d => d.nfi_id == codigoItem);
                            // A DIFAL row is looked up only after all invoice and presence
                            // conditions have passed.
                            if (icmsDifalItem != null)
                            {
                                // These three additions are the only way the totals reset at the
                                // start of the method grow. For example, two items with
                                // destination ICMS of 18 and 9 leave vICMSUFDest at 27.
                                _icmsTot.vICMSUFDest += icmsDifalItem.nid_valoricmufdestino;
                                _icmsTot.vICMSUFRemet += icmsDifalItem.nid_valoricmuforigem;
                                _icmsTot.vFCPUFDest += icmsDifalItem.nid_valorfcp;

                                // The destination base and the FCP base both take nid_bcufdestino,
                                // so they are always equal. The rates and the sharing percentage
                                // are copied as stored, not recomputed.
                                ICMSUFDest icmsUfDest = new ICMSUFDest
                                {
                                    vBCUFDest = icmsDifalItem.nid_bcufdestino,
                                    pFCPUFDest = icmsDifalItem.nid_percfcp.Value,
                                    pICMSUFDest = icmsDifalItem.nid_aliqinternaufdestino,
                                    pICMSInter = icmsDifalItem.nid_aliqinterestadual,
                                    pICMSInterPart = icmsDifalItem.nid_percprovisoriopartilha,
                                    vFCPUFDest = icmsDifalItem.nid_valorfcp.Value,
                                    vICMSUFDest = icmsDifalItem.nid_valoricmufdestino,
                                    vICMSUFRemet = icmsDifalItem.nid_valoricmuforigem,
                                    vBCFCPUFDest = icmsDifalItem.nid_bcufdestino
                                };

                                // Only this path attaches ICMSUFDest; an item that fails any DIFAL
                                // condition leaves it unset.
                                Imposto.ICMSUFDest = icmsUfDest;
                            }
                        }
                    }
                }

                // Service items must have an ISSQN row with nfs_valorbc, nfs_percissqn and
                // nfs_valorissqn set.
                // The municipality codes and the country code must be numeric text, or the parsing
                // throws.
                if (produto.pro_servico)
                {
                    // The service totals are added before the ISSQN group is built. If a parse
                    // below throws, this item's amounts are already in _issqnTot.
                    var ISSQN = NfItemIssqnRepository.Buscar(iss => iss.nfi_id == codigoItem);

                    // The COFINS, PIS and service-value totals of the service group always add
                    // zero here.
                    _issqnTot.vBC += ISSQN.nfs_valorbc.Value;
                    _issqnTot.vCOFINS += 0;
                    _issqnTot.vDeducao += ISSQN.nfs_valordeducao;
                    _issqnTot.vDescCond += ISSQN.nfs_descontocondicionado;
                    _issqnTot.vDescIncond += ISSQN.nfs_descontoincondicionado;
                    _issqnTot.vISS += ISSQN.nfs_valorissqn.Value;
                    _issqnTot.vISSRet += ISSQN.nfs_valorretencaoissqn;
                    _issqnTot.vOutro += ISSQN.nfs_valoroutrasretencoes;
                    _issqnTot.vPIS += 0;
                    _issqnTot.vServ += 0;

                    ISSQN issqn = new ISSQN()
                    {
                        cListServ = ISSQN.nfs_codigolistaservico,
                        cMun = Int64.Parse(ISSQN.nfs_codigomunicipioincidencia),
                        cMunFG = Int64.Parse(ISSQN.nfs_codigomunicipiofatogerador),
                        cPais = Int32.Parse(ISSQN.nfs_codigopais),
                        cServico = ISSQN.nfs_codigoservico,
                        IndicadorIss = (IndicadorISS)ISSQN.nfs_exigibilidadeissqn,
                        indIncentivo = (indIncentivo)ISSQN.nfs_incentivofiscal,
                        nProcesso = ISSQN.nfs_numeroprocesso,
                        vAliq = ISSQN.nfs_percissqn.Value,
                        vBC = ISSQN.nfs_valorbc.Value,
                        vDeducao = ISSQN.nfs_valordeducao,
                        vDescCond = ISSQN.nfs_descontocondicionado,
                        vDescIncond = ISSQN.nfs_descontoincondicionado,
                        vISSQN = ISSQN.nfs_valorissqn.Value,
                        vISSRet = ISSQN.nfs_valorretencaoissqn,
                        vOutro = ISSQN.nfs_valoroutrasretencoes
                    };

                    // A service item still gets ICMS, PIS and COFINS groups and still adds to the
                    // ICMS totals of its regime branch; ISSQN is attached in addition.
                    Imposto.ISSQN = issqn;
                }


                // informações complementares item
                if (!string.IsNullOrWhiteSpace(item.nfi_informacaoadicional))
                {
                    // Only text with at least one non-space character is sent; otherwise infAdProd
                    // keeps its default.
                    _det.infAdProd = item.nfi_informacaoadicional;
                }

                // The ICMS, PIS and COFINS wrappers are always attached, even when no case matched
                // and their inner group is null.
                ICMS.TipoICMS = tiposICMS;
                Imposto.ICMS = ICMS;
                PIS.TipoPIS = PISBasico;
                Imposto.PIS = PIS;
                COFINS.TipoCOFINS = COFINSBasico;
                Imposto.COFINS = COFINS;
                // imposto now holds ICMS, PIS and COFINS, together with whichever of IPI,
                // ICMSUFDest, ISSQN and vTotTrib the steps above set.
                _det.imposto = Imposto;

                // The det is added only after every step for the item has finished, so a throw
                // partway through leaves it out.
                lstDet.Add(_det);
            }

            // The returned list has one det per input item, in input order. The totals built along
            // the way are not part of the return value; they stay in the shared fields.
            return lstDet;
        }
    }
}
