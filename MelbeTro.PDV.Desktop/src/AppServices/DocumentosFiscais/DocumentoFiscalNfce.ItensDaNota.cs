/*
 * Builds the NFC-e item entries (det) for one stored invoice and, as a side effect, adds the
 * invoice totals into the shared _icmsTot object. GetItens loads the invoice's stored items. For
 * each item it reads the product and the PIS and COFINS rows, plus either an NfItemIcms row (when
 * empresa.emp_regimetributario is 3) or an NfItemIcmsSimples row (when it is 1). Stored tax codes
 * become typed ICMS, PIS and COFINS groups, and regime 3 items also get an IBSCBS group from
 * GetIbsCbs. Totals are summed inside the loop, so _icmsTot is complete only after GetItens
 * returns. It relies on empresa and _repositorioProduto being set beforehand.
 */
using MelbeTro.Data.Local;
using MelbeTro.Data.Local.Entidades;
using MelbeTro.Data.Local.Repositorios;
using MelbeTro.Domain.Entities.NFe;
using MelbeTro.Domain.Entities.NFe.Informacoes;
using MelbeTro.Domain.Entities.NFe.Informacoes.Cobranca;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Compartilhado;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Estadual;
using MelbeTro.Domain.Entities.NFe.Informacoes.Detalhe.Tributacao.Federal;
using MelbeTro.Domain.Entities.NFe.Informacoes.Total;
using MelbeTro.Domain.Enuns;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.PDV.Desktop.AppServices.DocumentosFiscais
{
    public partial class DocumentoFiscalNfce : DocumentoFiscal
    {
        /// <summary>
        /// Returns one det per stored item of the invoice idNotaFiscal and fills _icmsTot along the
        /// way. If the invoice has no items, it returns an empty list, and _icmsTot only gets the
        /// three UF fields set to zero. Each item costs several separate lookups (items, PIS,
        /// COFINS, product, ICMS), and each lookup goes through a repository built on a new
        /// BancoDados instance.
        /// </summary>
        protected List<det> GetItens(int idNotaFiscal)
        {
            // The result list keeps the order in which the query returns the items, while each
            // det's nItem comes from the stored item number, not from its position in this list.
            var dets = new List<det>();
            // ToList runs the query once, before the loop, so the items are materialised before
            // any per-item lookups open their own BancoDados instances.
            var itensNotaFiscal = new RepositorioBase<NotaFiscalItem>(new BancoDados())
                .Consultar<NotaFiscalItem>(ni => ni.NotaFiscalId == idNotaFiscal)
                .ToList();

            #region Valores do Total
            // Only these three UF totals are set to zero here. Every other _icmsTot field below is
            // added to with +=, so it keeps whatever value it held before this call and grows by
            // each item's share.
            _icmsTot.vICMSUFDest = 0;
            _icmsTot.vICMSUFRemet = 0;
            _icmsTot.vFCPUFDest = 0;
            #endregion

            // Every iteration builds one det and adds this item's amounts into _icmsTot. The order
            // of items does not change the sums.
            foreach (var nfItem in itensNotaFiscal)
            {
                // Id is read through .Value, so an item without an Id throws
                // InvalidOperationException before any tax row is looked up.
                var notaFiscalItemId = nfItem.Id.Value;
                var repositorioPis = new RepositorioBase<NfItemPis>(new BancoDados());
                // The PIS and COFINS rows are fetched for every item, whatever the regime. In
                // regimes other than 1 they are dereferenced with no null check, so each such item
                // must have both rows.
                var pis = repositorioPis.Buscar(pi => pi.NotaFiscalItemId == notaFiscalItemId);
                var repositorioCofins = new RepositorioBase<NfItemCofins>(new BancoDados());
                var cofins = repositorioCofins.Buscar(co => co.NotaFiscalItemId == notaFiscalItemId);

                var det = new det();
                // The product id goes through ToString and int.Parse. If its text is not a valid
                // integer, int.Parse throws and no det is produced for the invoice.
                var produto = _repositorioProduto.BuscarPorId(int.Parse(nfItem.pro_id.ToString()));
                det.nItem = nfItem.nfi_numeroitem;
                var prod = new prod();
                // Only a flag equal to true blanks both EAN fields. Any other value copies the
                // product's EAN into both the commercial and the taxable EAN.
                if (produto.pro_eaninvalido == true)
                {
                    prod.cEAN = "";
                    prod.cEANTrib = "";
                }
                else
                {
                    prod.cEAN = produto.pro_ean;
                    prod.cEANTrib = produto.pro_ean;
                }
                // The CFOP is stored as text and parsed here, so a stored value that is not a
                // whole number throws FormatException.
                prod.CFOP = int.Parse(nfItem.nfi_cfop);
                prod.NCM = nfItem.nfi_ncm;
                // CEST is assigned only when the stored text is non-empty. Otherwise prod.CEST
                // keeps the value the prod constructor gave it.
                if (!String.IsNullOrEmpty(nfItem.cet_id))
                {
                    prod.CEST = nfItem.cet_id;
                }
                prod.cProd = nfItem.pro_id.ToString();
                prod.indTot = nfItem.nfi_compoevalornota ? IndicadorTotal.ValorItemCompoeTotalNota : IndicadorTotal.ValorItemNaoCompoeTotalNota;
                // As with CEST, an empty FCI number leaves nFCI untouched.
                if (!string.IsNullOrEmpty(nfItem.nfi_fci))
                {
                    prod.nFCI = nfItem.nfi_fci;
                }
                // nItemPed is set only for a purchase-order item number that is present and
                // greater than zero. For example, 3 sets nItemPed to 3, while null or 0 leaves it
                // unset.
                if (nfItem.nfi_itempedidocompra != null)
                {
                    if (nfItem.nfi_itempedidocompra > 0)
                    {
                        prod.nItemPed = int.Parse(nfItem.nfi_itempedidocompra.ToString());
                    }
                }

                // Both quantities, and every product value below, take the stored quantity with its
                // fraction, so a quantity of 2.5 stays 2.5.
                prod.qCom = nfItem.nfi_qtde;
                prod.qTrib = nfItem.nfi_qtde;
                // The commercial and the taxable side share one unit, one quantity and one unit
                // price, so a taxable unit that differs from the sold unit cannot be expressed
                // here.
                prod.uCom = nfItem.nfi_unidademedida;
                prod.uTrib = nfItem.nfi_unidademedida;
                prod.vDesc = nfItem.nfi_valordesconto;
                prod.vFrete = nfItem.nfi_valorfrete;
                prod.vOutro = nfItem.nfi_valoroutros;
                // vProd is unit price times the quantity. For example, 3 units at 10.00 gives
                // 30.00, and 2.5 units at 4.00 gives 10.00. The totals below repeat this same
                // calculation, so a change here must be matched there.
                prod.vProd = nfItem.nfi_valorunitario * nfItem.nfi_qtde;
                prod.vSeg = nfItem.nfi_valorseguro;
                // vUnCom and vUnTrib equal the stored unit price, so vUnCom times qCom gives vProd
                // exactly.
                prod.vUnCom = nfItem.nfi_valorunitario;
                prod.vUnTrib = nfItem.nfi_valorunitario;
                prod.xProd = produto.pro_descricao;
                det.prod = prod;
                // Stays null unless the regime 3 branch below asks GetIbsCbs for a group. Its
                // nullness later decides whether vItem is filled.
                IBSCBS tributacaoIbsCbs = null;

                #region Impostos
                var imposto = new imposto();
                #region ICMS
                var icms = new ICMS();
                // Remains null when the regime is neither 3 nor 1, or when the stored CST/CSOSN
                // matches no case below. In either case the ICMS group is attached with a null
                // TipoICMS.
                ICMSBasico tipoIcms = null;

                // Regime 3 reads the NfItemIcms row and regime 1 the NfItemIcmsSimples row. For
                // any other regime no ICMS row is read and no ICMS, product, discount, freight or
                // vNF totals are added for the item, while the PIS/COFINS branch further down
                // still runs.
                if (empresa.emp_regimetributario == 3)
                {
                    // The ICMS row must exist for every item under regime 3, because its fields
                    // are read right away without a null check.
                    var icmsItem = new RepositorioBase<NfItemIcms>(new BancoDados())
                        .Buscar(ic => ic.NotaFiscalItemId == notaFiscalItemId);
                    // A missing base or ICMS value adds 0 to the totals instead of throwing. The
                    // CST cases below, however, read the same fields with .Value and do throw when
                    // they are null.
                    _icmsTot.vBC += icmsItem.nig_valorbc ?? 0;
                    _icmsTot.vDesc += nfItem.nfi_valordesconto ?? 0;
                    _icmsTot.vFrete += nfItem.nfi_valorfrete ?? 0;
                    _icmsTot.vICMS += icmsItem.nig_valoricms ?? 0;
                    _icmsTot.vIPI += 0;
                    // vNF adds the item value minus its discount. For example, 3 units at 10.00
                    // with a 2.00 discount add 28.00 to vNF and 30.00 to vProd. Freight, insurance
                    // and other values are not part of this sum.
                    _icmsTot.vNF += nfItem.nfi_valorunitario * nfItem.nfi_qtde - (nfItem.nfi_valordesconto ?? 0);
                    _icmsTot.vProd += nfItem.nfi_valorunitario * nfItem.nfi_qtde;
                    // The CST is matched as exact two-character text, so "0" or " 00" falls
                    // through every case and leaves tipoIcms null.
                    switch (icmsItem.nig_cst)
                    {
                        case "00":
                            // Every nullable field read with .Value here must be filled in the
                            // stored row, or the item throws InvalidOperationException. That
                            // applies to modalidadebc, percicms, valorbc and valoricms.
                            tipoIcms = new ICMS00 { CST = Csticms.Cst00, modBC = (ModalidadeBaseCalculo)icmsItem.nig_modalidadebc.Value, orig = (OrigemMercadoria)icmsItem.nig_origemmercadoria, pICMS = icmsItem.nig_percicms.Value, vBC = icmsItem.nig_valorbc.Value, vICMS = icmsItem.nig_valoricms.Value };
                            break;
                        case "10":
                            tipoIcms = new ICMS10 { CST = Csticms.Cst00, modBC = (ModalidadeBaseCalculo)icmsItem.nig_modalidadebc.Value, orig = (OrigemMercadoria)icmsItem.nig_origemmercadoria, pICMS = icmsItem.nig_percicms.Value, vBC = icmsItem.nig_valorbc.Value, vICMS = icmsItem.nig_valoricms.Value };
                            break;
                        case "20":
                            // CST 20 also needs the base-reduction percentage, which is read with
                            // .Value like the other fields.
                            tipoIcms = new ICMS20
                            {
                                CST = Csticms.Cst20,
                                modBC = (ModalidadeBaseCalculo)icmsItem.nig_modalidadebc.Value,
                                orig = (OrigemMercadoria)icmsItem.nig_origemmercadoria,
                                pICMS = icmsItem.nig_percicms.Value,
                                pRedBC = icmsItem.nig_percreducaobc.Value,
                                vBC = icmsItem.nig_valorbc.Value,
                                vICMS = icmsItem.nig_valoricms.Value
                            };
                            break;
                        case "30":
                            tipoIcms = new ICMS30
                            {
                                CST = Csticms.Cst40,
                                orig = (OrigemMercadoria)icmsItem.nig_origemmercadoria
                            };
                            break;
                        case "40":
                        case "41":
                        case "50":
                            // This block starts at Cst40 and only "41" changes it. So a stored
                            // "40" or "50" leaves cst as Cst40 and "41" gives Cst41, all placed in
                            // an ICMS40 group with no relief reason and no relieved value.
                            var cst = Csticms.Cst40;
                            if(icmsItem.nig_cst== "41")
                            {
                                cst = Csticms.Cst41;
                            }
                            if(icmsItem.nig_cst=="50")
                            {
                                cst = Csticms.Cst40;
                            }
                            tipoIcms = new ICMS40 { orig = (OrigemMercadoria)icmsItem.nig_origemmercadoria, CST = cst, motDesICMS = null, vICMSDeson = null };
                            break;
                        case "51":
                            tipoIcms = new ICMS51 { CST = Csticms.Cst40, orig = (OrigemMercadoria)icmsItem.nig_origemmercadoria };
                            break;
                        case "60":
                            tipoIcms = new ICMS60 { CST = Csticms.Cst60, orig = (OrigemMercadoria)icmsItem.nig_origemmercadoria };
                            break;
                        case "70":
                            tipoIcms = new ICMS20
                            {
                                CST = Csticms.Cst20,
                                modBC = (ModalidadeBaseCalculo)icmsItem.nig_modalidadebc.Value,
                                orig = (OrigemMercadoria)icmsItem.nig_origemmercadoria,
                                pICMS = icmsItem.nig_percicms.Value,
                                pRedBC = icmsItem.nig_percreducaobc.Value,
                                vBC = icmsItem.nig_valorbc.Value,
                                vICMS = icmsItem.nig_valoricms.Value
                            };
                            break;
                        case "90":
                            tipoIcms = new ICMS90
                            {
                                CST = Csticms.Cst90,
                                modBC = (ModalidadeBaseCalculo)icmsItem.nig_modalidadebc.Value,
                                pICMS = icmsItem.nig_percicms.Value,
                                pRedBC = icmsItem.nig_percreducaobc.Value,
                                vBC = icmsItem.nig_valorbc.Value,
                                vICMS = icmsItem.nig_valoricms.Value
                            };
                            break;
                    }
                }
                else if (empresa.emp_regimetributario == 1)
                {
                    // Regime 1 reads the NfItemIcmsSimples row instead. It must exist for each
                    // item, since it is used at once without a null check.
                    var icmsItem = new RepositorioBase<NfItemIcmsSimples>(new BancoDados())
                        .Buscar(ic => ic.NotaFiscalItemId == notaFiscalItemId);
                    // A missing nis_valorbcicms or nis_valoricms (a return item's row holds none) adds 0.
                    _icmsTot.vBC += icmsItem.nis_valorbcicms ?? 0;
                    _icmsTot.vDesc += nfItem.nfi_valordesconto ?? 0;
                    _icmsTot.vFCPUFDest += 0;
                    _icmsTot.vFrete += nfItem.nfi_valorfrete ?? 0;
                    _icmsTot.vICMS += icmsItem.nis_valoricms ?? 0;
                    _icmsTot.vICMSDeson += 0;
                    _icmsTot.vICMSUFDest += 0;
                    _icmsTot.vICMSUFRemet += 0;
                    _icmsTot.vII += 0;
                    _icmsTot.vIPI += 0;
                    // These two lines follow the same calculation as the regime 3 branch. For
                    // example, 2.5 units at 4.00 with no discount add 10.00 to both vProd and vNF.
                    _icmsTot.vProd += nfItem.nfi_valorunitario * nfItem.nfi_qtde;
                    // As in the other branch, vNF adds the item value minus its discount.
                    _icmsTot.vNF += nfItem.nfi_valorunitario * nfItem.nfi_qtde - (nfItem.nfi_valordesconto ?? 0);
                    // Like the CST switch, the CSOSN is matched as exact text. An unlisted code
                    // leaves tipoIcms null.
                    switch (icmsItem.nis_csosn)
                    {
                        case "101":
                            // CSOSN 101 needs both the credit percentage and the credit value.
                            // Either being null throws InvalidOperationException.
                            tipoIcms = new ICMSSN101
                            {
                                CSOSN = Csosnicms.Csosn101,
                                orig = (OrigemMercadoria)icmsItem.nis_origemmercadoria,
                                pCredSN = icmsItem.nis_perccreditosn.Value,
                                vCredICMSSN = icmsItem.nis_valorcreditoicmssn.Value
                            };
                            break;
                        case "102":
                        case "103":
                        case "300":
                        case "400":
                            // These four codes share one group type, with the CSOSN taken by
                            // parsing the text and casting the number to the enum. For example,
                            // "300" yields (Csosnicms)300, so the result depends on the enum's
                            // underlying values matching the code numbers.
                            tipoIcms = new ICMSSN102 { CSOSN = (Csosnicms)int.Parse(icmsItem.nis_csosn), orig = (OrigemMercadoria)icmsItem.nis_origemmercadoria };
                            break;
                        case "201":
                            tipoIcms = new ICMSSN201
                            {
                                CSOSN = Csosnicms.Csosn101,
                                modBCST = (ModalidadeBaseCalculoST)icmsItem.nis_modalidadebcst.Value,
                                orig = (OrigemMercadoria)icmsItem.nis_origemmercadoria,
                                pCredSN = icmsItem.nis_perccreditosn.Value,
                                vCredICMSSN = icmsItem.nis_valorcreditoicmssn.Value
                            };
                            break;
                        case "202":
                        case "203":
                            tipoIcms = new ICMSSN102 { orig = (OrigemMercadoria)icmsItem.nis_origemmercadoria };
                            break;
                        case "500":
                            // CSOSN 500 carries the previously retained ST base and ST value, and
                            // both must be present in the row.
                            tipoIcms = new ICMSSN500 { CSOSN = Csosnicms.Csosn500, orig = (OrigemMercadoria)icmsItem.nis_origemmercadoria, vBCSTRet = icmsItem.nis_valorbcstretido.Value, vICMSSTRet = icmsItem.nis_valoricmsstretido.Value };
                            break;
                        case "900":
                            // CSOSN 900 reads nine stored fields with .Value. A row with any one
                            // of them empty throws InvalidOperationException rather than producing
                            // a partial group.
                            tipoIcms = new ICMSSN900
                            {
                                CSOSN = Csosnicms.Csosn900,
                                modBC = (ModalidadeBaseCalculo)icmsItem.nis_modalidadebc.Value,
                                orig = (OrigemMercadoria)icmsItem.nis_origemmercadoria,
                                pCredSN = icmsItem.nis_perccreditosn.Value,
                                pICMS = icmsItem.nis_percicms.Value,
                                pRedBC = icmsItem.nis_percreducaobcicms.Value,
                                vBC = icmsItem.nis_valorbcicms.Value,
                                vCredICMSSN = icmsItem.nis_valorcreditoicmssn.Value,
                                vICMS = icmsItem.nis_valoricms.Value
                            };
                            break;
                    }
                }
                #endregion

                #region PIS / COFINS / IBSCBS
                // The PIS and COFINS wrappers are always created. Only their inner typed groups
                // can end up null.
                var pisTrib = new PIS();
                PISBasico tipoPis = null;
                var cofinsTrib = new COFINS();
                COFINSBasico tipoCofins = null;
                // Only regime 3 asks GetIbsCbs for this item's IBS/CBS group. Every other regime
                // leaves tributacaoIbsCbs null, which also keeps vItem unset later.
                if(empresa.emp_regimetributario==3)
                {
                    tributacaoIbsCbs = GetIbsCbs(notaFiscalItemId);
                }
                // Under regime 1 both contributions get a fixed non-taxed group with code 99. The
                // PIS and COFINS rows are not read, and vPIS and vCOFINS get nothing from these
                // items.
                if (empresa.emp_regimetributario == 1)
                {
                    tipoPis = new PISNT { CST = CSTPIS.pis99 };
                    tipoCofins = new COFINSNT { CST = CSTCOFINS.cofins99 };
                }
                else
                {
                    // The PIS value is added before the CST switch, so even an item whose CST
                    // matches no case still counts in vPIS while tipoPis stays null. A missing
                    // value adds 0, for example 1.65 + null + 0.99 gives 2.64.
                    _icmsTot.vPIS += pis.nps_valorpis ?? 0;
                    // The stored CST is matched as exact text. The three case groups decide which
                    // PIS group type is built: PISAliq, PISNT or PISOutr.
                    switch (pis.nps_cstpis)
                    {
                        case "01":
                        case ("02"):
                            // Missing base, rate or value fall back to 0 here, so an incomplete
                            // PIS row still builds a group instead of throwing.
                            tipoPis = new PISAliq
                            {
                                CST = CSTPIS.pis50,
                                vBC = pis.nps_valorbcpis ?? 0,
                                pPIS = pis.nps_percpis ?? 0,
                                vPIS = pis.nps_valorpis ?? 0
                            };
                            break;
                        case ("04"):
                        case ("05"):
                        case ("06"):
                        case ("07"):
                        case ("08"):
                        case ("09"):
                        case ("49"):
                            // Every CST in this group becomes a PISNT carrying code 98, regardless
                            // of which of the seven codes was stored.
                            tipoPis = new PISNT { CST = CSTPIS.pis98 };
                            break;
                        case ("50"):
                        case ("51"):
                        case ("52"):
                        case ("53"):
                        case ("54"):
                        case ("55"):
                        case ("56"):
                        case ("60"):
                        case ("61"):
                        case ("62"):
                        case ("63"):
                        case ("64"):
                        case ("65"):
                        case ("66"):
                        case ("67"):
                        case ("70"):
                        case ("71"):
                        case ("72"):
                        case ("73"):
                        case ("74"):
                        case ("75"):
                        case ("98"):
                        case ("99"):
                            // cstPis starts at pis49, but every code that reaches this case has
                            // its own if below. The starting value is therefore always replaced,
                            // and a stored "73", for example, ends as pis73.
                            var cstPis = CSTPIS.pis49;
                            if (pis.nps_cstpis == "50")
                            {
                                cstPis = CSTPIS.pis50;
                            }
                            if (pis.nps_cstpis == "51")
                            {
                                cstPis = CSTPIS.pis51;
                            }
                            if (pis.nps_cstpis == "52")
                            {
                                cstPis = CSTPIS.pis52;
                            }
                            if (pis.nps_cstpis == "53")
                            {
                                cstPis = CSTPIS.pis53;
                            }
                            if (pis.nps_cstpis == "54")
                            {
                                cstPis = CSTPIS.pis54;
                            }
                            if (pis.nps_cstpis == "55")
                            {
                                cstPis = CSTPIS.pis55;
                            }
                            if (pis.nps_cstpis == "56")
                            {
                                cstPis = CSTPIS.pis56;
                            }
                            if (pis.nps_cstpis == "60")
                            {
                                cstPis = CSTPIS.pis60;
                            }
                            if (pis.nps_cstpis == "61")
                            {
                                cstPis = CSTPIS.pis61;
                            }
                            if (pis.nps_cstpis == "62")
                            {
                                cstPis = CSTPIS.pis62;
                            }
                            if (pis.nps_cstpis == "63")
                            {
                                cstPis = CSTPIS.pis63;
                            }
                            if (pis.nps_cstpis == "64")
                            {
                                cstPis = CSTPIS.pis64;
                            }
                            if (pis.nps_cstpis == "65")
                            {
                                cstPis = CSTPIS.pis65;
                            }
                            if (pis.nps_cstpis == "66")
                            {
                                cstPis = CSTPIS.pis66;
                            }
                            if (pis.nps_cstpis == "67")
                            {
                                cstPis = CSTPIS.pis67;
                            }
                            if (pis.nps_cstpis == "70")
                            {
                                cstPis = CSTPIS.pis70;
                            }
                            if (pis.nps_cstpis == "71")
                            {
                                cstPis = CSTPIS.pis71;
                            }
                            if (pis.nps_cstpis == "72")
                            {
                                cstPis = CSTPIS.pis72;
                            }
                            if (pis.nps_cstpis == "73")
                            {
                                cstPis = CSTPIS.pis73;
                            }
                            if (pis.nps_cstpis == "74")
                            {
                                cstPis = CSTPIS.pis74;
                            }
                            if (pis.nps_cstpis == "75")
                            {
                                cstPis = CSTPIS.pis75;
                            }
                            if (pis.nps_cstpis == "98")
                            {
                                cstPis = CSTPIS.pis98;
                            }
                            if (pis.nps_cstpis == "99")
                            {
                                cstPis = CSTPIS.pis99;
                            }
                            // All codes in this group share PISOutr, with the same zero fallbacks
                            // for missing base, rate and value as the PISAliq case.
                            tipoPis = new PISOutr
                            {
                                CST = cstPis,
                                vBC = pis.nps_valorbcpis ?? 0,
                                pPIS = pis.nps_percpis ?? 0,
                                vPIS = pis.nps_valorpis ?? 0
                            };
                            break;
                    }

                    // COFINS mirrors the PIS logic: the value is added to vCOFINS before the
                    // switch, so an unmatched CST still counts in the total while tipoCofins stays
                    // null.
                    _icmsTot.vCOFINS += cofins.nco_valorcofins ?? 0;
                    switch (cofins.nco_cstcofins)
                    {
                        case ("01"):
                        case ("02"):
                            // A missing COFINS base, rate or value falls back to 0, so an
                            // incomplete row still produces a group.
                            tipoCofins = new COFINSAliq
                            {
                                CST = CSTCOFINS.cofins50,
                                vBC = cofins.nco_valorbccofins ?? 0,
                                pCOFINS = cofins.nco_perccofins ?? 0,
                                vCOFINS = cofins.nco_valorcofins ?? 0
                            };
                            break;
                        case ("04"):
                        case ("05"):
                        case ("06"):
                        case ("07"):
                        case ("08"):
                        case ("09"):
                        case ("49"):
                            // As with PIS, each code in this group becomes a COFINSNT carrying
                            // code 98.
                            tipoCofins = new COFINSNT { CST = CSTCOFINS.cofins98 };
                            break;
                        case ("50"):
                        case ("51"):
                        case ("52"):
                        case ("53"):
                        case ("54"):
                        case ("55"):
                        case ("56"):
                        case ("60"):
                        case ("61"):
                        case ("62"):
                        case ("63"):
                        case ("64"):
                        case ("65"):
                        case ("66"):
                        case ("67"):
                        case ("70"):
                        case ("71"):
                        case ("72"):
                        case ("73"):
                        case ("74"):
                        case ("75"):
                        case ("98"):
                        case ("99"):
                            // The starting cofins49 never survives, because every code routed to
                            // this case has a matching if below. For example, a stored "98" ends
                            // as cofins98.
                            var cstCofins = CSTCOFINS.cofins49;
                            if (cofins.nco_cstcofins == "50")
                            {
                                cstCofins = CSTCOFINS.cofins50;
                            }
                            if (cofins.nco_cstcofins == "51")
                            {
                                cstCofins = CSTCOFINS.cofins51;
                            }
                            if (cofins.nco_cstcofins == "52")
                            {
                                cstCofins = CSTCOFINS.cofins52;
                            }
                            if (cofins.nco_cstcofins == "53")
                            {
                                cstCofins = CSTCOFINS.cofins53;
                            }
                            if (cofins.nco_cstcofins == "54")
                            {
                                cstCofins = CSTCOFINS.cofins54;
                            }
                            if (cofins.nco_cstcofins == "55")
                            {
                                cstCofins = CSTCOFINS.cofins55;
                            }
                            if (cofins.nco_cstcofins == "56")
                            {
                                cstCofins = CSTCOFINS.cofins56;
                            }
                            if (cofins.nco_cstcofins == "60")
                            {
                                cstCofins = CSTCOFINS.cofins60;
                            }
                            if (cofins.nco_cstcofins == "61")
                            {
                                cstCofins = CSTCOFINS.cofins61;
                            }
                            if (cofins.nco_cstcofins == "62")
                            {
                                cstCofins = CSTCOFINS.cofins62;
                            }
                            if (cofins.nco_cstcofins == "62")
                            {
                                cstCofins = CSTCOFINS.cofins62;
                            }
                            if (cofins.nco_cstcofins == "63")
                            {
                                cstCofins = CSTCOFINS.cofins63;
                            }
                            if (cofins.nco_cstcofins == "64")
                            {
                                cstCofins = CSTCOFINS.cofins64;
                            }
                            if (cofins.nco_cstcofins == "65")
                            {
                                cstCofins = CSTCOFINS.cofins65;
                            }
                            if (cofins.nco_cstcofins == "66")
                            {
                                cstCofins = CSTCOFINS.cofins66;
                            }
                            if (cofins.nco_cstcofins == "67")
                            {
                                cstCofins = CSTCOFINS.cofins67;
                            }
                            if (cofins.nco_cstcofins == "70")
                            {
                                cstCofins = CSTCOFINS.cofins70;
                            }
                            if (cofins.nco_cstcofins == "71")
                            {
                                cstCofins = CSTCOFINS.cofins71;
                            }
                            if (cofins.nco_cstcofins == "72")
                            {
                                cstCofins = CSTCOFINS.cofins72;
                            }
                            if (cofins.nco_cstcofins == "73")
                            {
                                cstCofins = CSTCOFINS.cofins73;
                            }
                            if (cofins.nco_cstcofins == "74")
                            {
                                cstCofins = CSTCOFINS.cofins74;
                            }
                            if (cofins.nco_cstcofins == "75")
                            {
                                cstCofins = CSTCOFINS.cofins75;
                            }
                            if (cofins.nco_cstcofins == "98")
                            {
                                cstCofins = CSTCOFINS.cofins98;
                            }
                            if (cofins.nco_cstcofins == "99")
                            {
                                cstCofins = CSTCOFINS.cofins99;
                            }
                            // Builds the same kind of group as PISOutr, using the COFINS row's
                            // base, rate and value with 0 for any that are missing.
                            tipoCofins = new COFINSOutr
                            {
                                CST = cstCofins,
                                vBC = cofins.nco_valorbccofins ?? 0,
                                pCOFINS = cofins.nco_perccofins ?? 0,
                                vCOFINS = cofins.nco_valorcofins ?? 0
                            };
                            break;
                    }
                }
                #endregion

                // The typed groups go into their wrappers only after both regime branches have
                // run, so whichever group a branch left null is attached as null.
                icms.TipoICMS = tipoIcms;
                imposto.ICMS = icms;
                pisTrib.TipoPIS = tipoPis;
                imposto.PIS = pisTrib;
                cofinsTrib.TipoCOFINS = tipoCofins;
                imposto.COFINS = cofinsTrib;
                // IBSCBS is attached even when null. In that case the item carries no IBS/CBS
                // group.
                imposto.IBSCBS = tributacaoIbsCbs;
                det.imposto = imposto;
                #endregion
                // vItem is set only when an IBS/CBS group exists, which only regime 3 can produce.
                // For other items it keeps the det default.
                if (tributacaoIbsCbs != null)
                {
                    // vItem is the product value minus the discount plus other charges, with vDesc
                    // and vOutro passed through CheckValue.CheckDecimal. For example, vProd 30.00,
                    // vDesc 2.00 and vOutro 1.00 give 29.00. Freight and insurance are not
                    // included.
                    det.vItem = det.prod.vProd - CheckValue.CheckDecimal(det.prod.vDesc) + CheckValue.CheckDecimal(det.prod.vOutro);
                }
                // The det is added only after all its groups are attached. An exception on any
                // item stops the whole method, and no partial list is returned.
                dets.Add(det);
            }
            // The totals added into _icmsTot during the loop stay in the shared object after this
            // return, alongside the returned items.
            return dets;
        }
    }
}
