/*
 * Folds one invoice item's ICMS and IPI figures into the analytic C190 summary list held on a C100
 * DTO. The method first derives the CST code from the item's origin and ICMS situation, remapping
 * some codes by contributor and note type. It then looks for an existing entry with the same CST,
 * CFOP and ICMS rate. If none exists it builds a new entry; otherwise it removes the match and
 * adds this item's amounts to it. Either way the entry goes back at the end of the DTO's list,
 * which is returned, so the list carries state from one call to the next.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using MelbeTro.Domain.DTO.SPED;

namespace MelbeTro.Application.EfdIcmsIpi
{
    /// <summary>
    /// Has no state of its own; the only shared state is the list reached through the DTO passed
    /// into the static method.
    /// </summary>
    public class MontaRegistroC190AppService
    {
        public static List<MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoC.RegistroC190> MontaRegistroC190(dynamic item, dynamic itemIcms, decimal valorIpi, RegistroC100DTO registroC100Dto,int tipoContribuinte,dynamic dadosOdc,int tipoNota)
        {
            string codigoCST="";
            MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoC.RegistroC190 registroC190;

            // Contributor type 2 keeps the CST as received, so origin 0 with CST 10 gives 010.
            // Other types remap the substitution CSTs 10, 30 and 70 below.
            if (tipoContribuinte == 2)
            {
                codigoCST=itemIcms.nig_origemmercadoria + itemIcms.nig_cst;
            }
            else
            {
                // For note type 1 all three substitution codes collapse to 60, so 0 with 10 gives
                // 060. For other note types 10 becomes 00, 70 becomes 20 and 30 becomes 60.
                if (tipoNota == 1)
                {
                    if (itemIcms.nig_cst == "10" || itemIcms.nig_cst == "70" || itemIcms.nig_cst == "30")
                    {
                        codigoCST = itemIcms.nig_origemmercadoria + "60";
                    }
                    else
                    {
                        codigoCST = itemIcms.nig_origemmercadoria + itemIcms.nig_cst;
                    }
                }
                else
                {
                    if (itemIcms.nig_cst == "10")
                    {
                        codigoCST = itemIcms.nig_origemmercadoria + "00";
                    }
                    else if (itemIcms.nig_cst == "70")
                    {
                        codigoCST = itemIcms.nig_origemmercadoria + "20";
                    }
                    else if (itemIcms.nig_cst == "30")
                    {
                        codigoCST = itemIcms.nig_origemmercadoria + "60";
                    }
                    else
                    {
                        codigoCST = itemIcms.nig_origemmercadoria + itemIcms.nig_cst;
                    }
                }
               
            }
            // The CFOP is converted to an integer because that is how it is compared against, and
            // stored on, the grouped entries.
            int codigoCfop = Convert.ToInt32(item.nfi_cfop.CodigoCfop);

            // A missing rate counts as 0, so such items group with zero-rate items of the same CST
            // and CFOP.
            decimal aliq_icms = itemIcms.nig_percicms == null ? 0 : itemIcms.nig_percicms;
            // The grouping key is CST, CFOP and ICMS rate, and only the first matching entry is
            // used.
            registroC190 = registroC100Dto.regC190.Where(i => i.CstIcms == codigoCST && i.Cfop == codigoCfop && i.AliqIcms == aliq_icms).FirstOrDefault();
            // Missing monetary fields and rate count as zero, so null values never break the totals.
            decimal vl_desconto = item.nfi_valordesconto == null ? 0 : item.nfi_valordesconto;
            decimal vl_desp_aces = item.nfi_valoroutros == null ? 0 : item.nfi_valoroutros;
            decimal vl_frete = item.nfi_valorfrete == null ? 0 : item.nfi_valorfrete;
            decimal vl_seguro = item.nfi_valorseguro == null ? 0 : item.nfi_valorseguro;
            decimal icms_red_bc = itemIcms.nig_valoricmsdiferimento == null ? 0 : itemIcms.nig_valoricmsdiferimento;
            decimal vl_bc_icms = itemIcms.nig_valorbc == null ? 0 : itemIcms.nig_valorbc;
            decimal vl_icms = itemIcms.nig_valoricms == null ? 0 : itemIcms.nig_valoricms;
            decimal vl_bc_icms_st = itemIcms.nig_valorbcst == null ? 0 : itemIcms.nig_valorbcst;
            decimal vl_icms_st = itemIcms.nig_valoricmsst == null ? 0 : itemIcms.nig_valoricmsst;

            if (registroC190 == null)
            {
                registroC190 = new MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoC.RegistroC190();
                // The operation value starts from quantity times unit price, adds ST, IPI, other
                // charges, freight and insurance, and subtracts the discount.
                registroC190.VlOpr = item.nfi_qtde * item.nfi_valorunitario + vl_icms_st + valorIpi - vl_desconto + vl_desp_aces + vl_frete + vl_seguro;
                registroC190.Cfop = Convert.ToInt32(item.nfi_cfop.CodigoCfop);
                registroC190.CstIcms = codigoCST;
                // Without dadosOdc the full set of tax fields is filled. With it, only base and
                // ICMS are set, and only when its taj_id is null, so rate, ST and IPI stay at
                // their defaults.
                if (dadosOdc == null)
                {
                    // This condition matches exactly the items whose CST was remapped to 60 for
                    // note type 1, so their rate, base and ST figures are recorded as zero.
                    if (tipoContribuinte != 2 && tipoNota == 1 && (itemIcms.nig_cst == "10" || itemIcms.nig_cst == "70" || itemIcms.nig_cst == "30"))
                    {
                        registroC190.AliqIcms = 0;
                        registroC190.VlBcIcms = 0;
                        registroC190.VlBcIcmsSt = 0;
                        registroC190.VlIcmsSt = 0;
                    }
                    else
                    {
                        registroC190.AliqIcms = aliq_icms;
                        registroC190.VlBcIcms = vl_bc_icms;
                        // ICMS is recorded net of the deferred amount, so 18 with 6 deferred gives
                        // 12.
                        registroC190.VlIcms = vl_icms - icms_red_bc;
                        // ST base and value are only carried for contributor type 2; other types
                        // leave them unset here.
                        if (tipoContribuinte == 2)
                        {
                            registroC190.VlBcIcmsSt = vl_bc_icms_st;
                            registroC190.VlIcmsSt = vl_icms_st;
                        }
                    }

                    registroC190.VlIpi = valorIpi;
                }
                else
                {
                    if (dadosOdc.taj_id == null)
                    {
                            registroC190.VlBcIcms = vl_bc_icms;
                            registroC190.VlIcms = vl_icms - icms_red_bc;
                    }
                }

                registroC190.CodObs = "";
            }
            else
            {
                // The match is removed here and re-added at the end of the method, so it stays in
                // the list once and moves to its end.
                registroC100Dto.regC190.Remove(registroC190);
                registroC190.CstIcms = codigoCST;
                registroC190.Cfop = Convert.ToInt32(item.nfi_cfop.CodigoCfop);
                registroC190.AliqIcms = aliq_icms;
                // p refers to the same object, so this adds the item's operation value to the
                // entry's running total.
                var p=registroC190;
                p.VlOpr += item.nfi_qtde * item.nfi_valorunitario + vl_icms_st + valorIpi - vl_desconto + vl_desp_aces + vl_frete + vl_seguro;
                if (dadosOdc == null)
                {
                    // This is the same remapped-to-60 case as above: amounts stay as already
                    // accumulated and the rate is forced to 0.
                    if (tipoContribuinte != 2 && tipoNota == 1 && (itemIcms.nig_cst == "10" || itemIcms.nig_cst == "70" || itemIcms.nig_cst == "30"))
                    {
                        registroC190.VlBcIcms += 0;
                        registroC190.VlIcms += 0;
                        registroC190.AliqIcms = 0;
                        registroC190.VlBcIcmsSt += 0;
                        registroC190.VlIcmsSt += 0;
                    }
                    else
                    {
                        registroC190.VlBcIcms += vl_bc_icms;
                        registroC190.VlIcms += vl_icms - icms_red_bc;
                        if (tipoContribuinte == 2)
                        {
                            registroC190.VlBcIcmsSt += vl_bc_icms_st;
                            registroC190.VlIcmsSt += vl_icms_st;
                        }
                    }

                    // IPI accumulates across every item merged into this entry.
                    registroC190.VlIpi += valorIpi;
                }
                else
                {
                    if (dadosOdc.taj_id == null)
                    {
                        registroC190.VlBcIcms += vl_bc_icms;
                        registroC190.VlIcms += vl_icms - icms_red_bc;
                    }
                }

                registroC190.CodObs = "";
                
            }

            // Substring(1,2) reads the two CST digits after the one-character origin, so codigoCST
            // must be at least three characters long or null (an item without ICMS row has no CST)
            // or this throws. Items whose CST ends in 20 or
            // 70 get a reduced-base value: for example, 2 × 10 + 3 ST + 1 IPI − 2 discount with a
            // base of 15 gives 22 − 15 = 7.
            if(codigoCST?.Substring(1,2)=="20" || codigoCST?.Substring(1, 2) == "70")
            {
                // This is assigned rather than added, so on a merged entry it reflects only the
                // current item.
                registroC190.VlRedBc = item.nfi_qtde * item.nfi_valorunitario + vl_icms_st + valorIpi - vl_desconto + vl_desp_aces + vl_frete + vl_seguro - itemIcms.nig_valorbc;
            }
            else
            {
                registroC190.VlRedBc = 0;
            }
            // The method returns the DTO's own list, which now holds this item's entry as its last
            // element.
            registroC100Dto.regC190.Add(registroC190);
            return registroC100Dto.regC190;
        }
    }
}
