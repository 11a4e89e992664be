/*
 * Builds one C170 item record of an EFD ICMS/IPI fiscal file from a note item and its tax data,
 * appends it to the caller's list, and triggers the matching C190 assembly. The note type picks
 * the path for code, description, quantity and nature. Debit/credit notes take fixed values from
 * the adjustment data. All other types take them from the product and the item. IPI, PIS and
 * COFINS values are then read through repositories that share one unit of work, keyed by the item
 * id. The IPI value found there is passed to the C190 step, so that step runs only after the
 * lookup.
 */
namespace MelbeTro.Application.EfdIcmsIpi
{
    using MelbeTro.Data.Repositories;
    using MelbeTro.Data.UoW;
    using MelbeTro.Domain.DTO.SPED;
    using MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoC;
    using MelbeTro.Domain.Enuns;
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;

    public class MontaRegistroC170AppService
    {
        /// <summary>
        /// The list passed in is changed in place and then returned. The item, tax, product and
        /// adjustment arguments are dynamic, so a missing member fails only at runtime. nroItem is
        /// added to the NumItem of the new record.
        /// </summary>
        public static List<RegistroC170DTO> MontaRegistroC170(List<RegistroC170DTO> listaRegistrosC170, dynamic item, int nroItem, int tipoNota,
            long? idOperacaoFiscal, dynamic dadosNfItemIcms, dynamic dadosProduto, dynamic dadosOdc, 
            int tipoContribuinte, RegistroC100DTO registroC100Dto)
        {
            // A new unit of work is created on each call, and its context is shared by the IPI,
            // PIS and COFINS repositories below.
            UnitOfWork uow = new UnitOfWork();
            var registroC170 = new RegistroC170();
            var listaRegistrosC190 = new List<RegistroC195DTO>();
            var listaRegistros0460 = new List<Domain.Entities.SPED.SpedFiscal.Bloco0.Registro0460>();

            // The item id is read once here and used as the key for the three tax lookups.
            long idNotaFiscalItem = item.nfi_id;

            // A debit/credit note with no dadosOdc gets no item number, code, description or
            // nature; only the fields set after this block are filled.
            if (tipoNota == (int)(TipoNota.DebitoCredito))
            {
                if (dadosOdc != null)
                {
                    // With an adjustment type, 0460 records are built and the ICMS and ST amounts
                    // are passed to the C195 list of the C100. Otherwise the ICMS base and value
                    // are copied here, with 0 when null. The later else-branch sets them again
                    // from the same fields.
                    if (dadosOdc.taj_id != null)
                    {
                        listaRegistros0460 = MontaRegistro0460AppService.MontaRegistro0460(dadosOdc.odc_id, dadosOdc.odc_descricao);
                        MontaRegistroC195AppService.MontaRegistroC195(registroC100Dto.regC195, dadosOdc, dadosNfItemIcms.nig_valorbc, dadosNfItemIcms.nig_valoricms, dadosNfItemIcms.nig_valorbcst, dadosNfItemIcms.nig_valoricmsst);
                    }
                    else
                    {
                        // Campos de preenchimento obrigatório
                        registroC170.VlBcIcms = dadosNfItemIcms?.nig_valorbc == null ? 0 : (decimal)dadosNfItemIcms.nig_valorbc;
                        registroC170.VlIcms   = dadosNfItemIcms?.nig_valoricms == null ? 0 : (decimal)dadosNfItemIcms.nig_valoricms;
                    }

                    registroC170.NumItem = registroC170.NumItem + nroItem;

                    registroC170.CodItem = dadosOdc.odc_tipoimposto.ToString();
                    registroC170.DescrCompl = dadosOdc.odc_descricao;

                    // A debit/credit line is recorded as one unit with no physical movement.
                    // VlItem still multiplies unit value by quantity, e.g. 50 × 2 = 100.
                    registroC170.Qtd = 1;
                    registroC170.Unid = "UN";
                    registroC170.VlItem = (decimal)item.nfi_valorunitario * (decimal)item.nfi_qtde;
                    registroC170.IndMov = IndMovFisicaItem.Nao;

                    // The CST is fixed to "090", and the nature code is the adjustment id.
                    registroC170.CstIcms = "090";
                    registroC170.CodNat  = dadosOdc.odc_id.ToString();
                }
            }
            else
            {
                registroC170.NumItem = registroC170.NumItem + nroItem;

                registroC170.CodItem    = item.pro_id.ToString();
                registroC170.DescrCompl = dadosProduto.pro_descricao;
                
                registroC170.Qtd        = item.nfi_qtde;
                registroC170.Unid       = item.nfi_unidademedida;

                registroC170.VlItem     = (decimal)item.nfi_valorunitario * (decimal)item.nfi_qtde;
                registroC170.VlDesc     = ((decimal?)item.nfi_valordesconto).HasValue ? (decimal)item.nfi_valordesconto : 0;
                registroC170.IndMov     = IndMovFisicaItem.Sim;

                // Campos de preenchimento obrigatório
                registroC170.CstIcms = string.Concat(dadosNfItemIcms.nig_origemmercadoria.ToString(), dadosNfItemIcms.nig_cst);

                // Returns, reversals and transfers get fixed nature codes. Any other note type
                // uses the fiscal operation id.
                switch (tipoNota)
                {
                    case (int)TipoNota.Devolucao:
                        registroC170.CodNat = "DEV";
                        break;
                    case (int)TipoNota.Estorno:
                        registroC170.CodNat = "ESTORNO";
                        break;
                    case (int)TipoNota.Transferencia:
                        registroC170.CodNat = "TRANSF";
                        break;
                    default:
                        registroC170.CodNat = idOperacaoFiscal.ToString();
                        break;
                }

                // The ST rate is filled only for ICMS contributors; for other recipients it is not
                // assigned.
                if (tipoContribuinte == (int)(Domain.Enuns.indIEDest.ContribuinteICMS))
                {
                    // Campo de preenchimento obrigatório
                    registroC170.AliqSt = dadosNfItemIcms.nig_percicmsst != null ? (decimal)dadosNfItemIcms.nig_percicmsst : 0;                    
                }

                // Campo de preenchimento obrigatório
                registroC170.AliqIcms = dadosNfItemIcms.nig_percicms != null ? (decimal)dadosNfItemIcms.nig_percicms : 0;                
            }

            // Campo de preenchimento obrigatório
            decimal valorDiferimento = dadosNfItemIcms.nig_valoricmsdiferimento != null ? (decimal)dadosNfItemIcms.nig_valoricmsdiferimento : 0;

            // Campo de preenchimento obrigatório
            registroC170.Cfop = System.Convert.ToInt16(item.nfi_cfop.CodigoCfop);

            // A purchase from a non-contributor with CST 10, 30 or 70 gets all ICMS and ST amounts
            // and the ICMS rate set to 0. Its CST becomes 60 with the origin kept, e.g. origin 1
            // and CST "10" become "160".
            if (tipoContribuinte != (int)(Domain.Enuns.indIEDest.ContribuinteICMS) && tipoNota == (int)TipoNota.Compra
                && (dadosNfItemIcms.nig_cst == "10" || dadosNfItemIcms.nig_cst == "70" || dadosNfItemIcms.nig_cst == "30"))
            {
                registroC170.VlBcIcms = 0;
                registroC170.VlIcms = 0;
                registroC170.VlBcIcmsSt = 0;
                registroC170.VlIcmsSt = 0;
                registroC170.AliqIcms = 0;
                registroC170.CstIcms = string.Concat(dadosNfItemIcms.nig_origemmercadoria.ToString(), "60");
            }
            else
            {
                // Campos de preenchimento obrigatório                    
                registroC170.VlBcIcms = dadosNfItemIcms?.nig_valorbc == null ? 0 : (decimal)dadosNfItemIcms.nig_valorbc;
                registroC170.VlIcms   = dadosNfItemIcms?.nig_valoricms == null ? 0 : (decimal)dadosNfItemIcms.nig_valoricms;

                // Campos de preenchimento obrigatório
                registroC170.VlBcIcmsSt = dadosNfItemIcms.nig_valorbcst != null ? (decimal)dadosNfItemIcms.nig_valorbcst : 0;
                // The ST value is net of deferred ICMS, e.g. ST 150 with 30 deferred gives 120.
                // When ST is null, the deferral is ignored and 0 is used.
                registroC170.VlIcmsSt   = dadosNfItemIcms.nig_valoricmsst != null ? (decimal)dadosNfItemIcms.nig_valoricmsst - valorDiferimento : 0;
            }
           
            registroC170.IndApur = IndPeriodoApuracaoIpi.Mensal;

            // This returns the IPI row of this item or null. When it is null, the IPI fields are
            // not assigned and valorIpi stays 0 for the C190 step.
            var dadosNfItemIpi = new NfItemIpiRepository(uow.contexto).Buscar(np => np.nfi_id == idNotaFiscalItem);

            decimal valorIpi = 0;

            if (dadosNfItemIpi != null)
            {
                registroC170.CstIpi = dadosNfItemIpi.npi_cstipi;
                registroC170.CodEnq = "";

                if (dadosNfItemIpi != null)
                {
                    registroC170.VlBcIpi = dadosNfItemIpi.npi_valorbcipi != null ? (decimal)dadosNfItemIpi.npi_valorbcipi : 0;
                    registroC170.AliqIpi = dadosNfItemIpi.npi_percaliquotaipi != null ? (decimal)dadosNfItemIpi.npi_percaliquotaipi : 0;
                    registroC170.VlIpi = dadosNfItemIpi.npi_valoripi != null ? (decimal)dadosNfItemIpi.npi_valoripi : 0;

                    if (dadosNfItemIpi.npi_valoripi != null)
                    {
                        valorIpi = (decimal)dadosNfItemIpi.npi_valoripi;
                    }                                                           
                }
            }

            var dadosNfItemPis = new NfItemPisRepository(uow.contexto).Buscar(ns => ns.nfi_id == idNotaFiscalItem);

            if (dadosNfItemPis != null)
            {
                // The PIS CST string is converted to a short, e.g. "01" becomes 1.
                registroC170.CstPis = Convert.ToInt16(dadosNfItemPis.nps_cstpis);

                if (dadosNfItemPis.nps_valorbcpis != null)
                {
                    registroC170.VlBcPis = (decimal)dadosNfItemPis.nps_valorbcpis;
                }

                // The PIS rate and value are filled together, and only when a rate exists. The
                // base is set on its own check.
                if (dadosNfItemPis.nps_percpis != null)
                {
                    registroC170.AliqPis = (decimal)dadosNfItemPis.nps_percpis;
                    registroC170.VlPis = dadosNfItemPis.nps_valorpis != null ? (decimal)dadosNfItemPis.nps_valorpis : 0;
                }
            }

            var dadosNfItemCofins = new NfItemCofinsRepository(uow.contexto).Buscar(nc => nc.nfi_id == idNotaFiscalItem);

            if (dadosNfItemCofins != null)
            {
                // COFINS follows the PIS pattern: CST converted to a short, base set on its own,
                // and rate and value only when a rate exists.
                registroC170.CstCofins = Convert.ToInt16(dadosNfItemCofins.nco_cstcofins);

                if (dadosNfItemCofins.nco_valorbccofins != null)
                {
                    registroC170.VlBcCofins = (decimal)dadosNfItemCofins.nco_valorbccofins;
                }

                if (dadosNfItemCofins.nco_perccofins != null)
                {
                    registroC170.AliqCofins = dadosNfItemCofins.nco_perccofins != null ? (decimal)dadosNfItemCofins.nco_perccofins : 0;
                    registroC170.VlCofins = dadosNfItemCofins.nco_valorcofins != null ? (decimal)dadosNfItemCofins.nco_valorcofins : 0;
                }
            }

            // The record is wrapped in a DTO before it is added to the caller's list.
            var bln170AppService = new RegistroC170DTO();
            bln170AppService.regC170 = registroC170;

            listaRegistrosC170.Add(bln170AppService);

            // C190 receives the IPI value found above along with the same item, ICMS data, note
            // type and contributor type, so this call must come after the IPI lookup.
            MontaRegistroC190AppService.MontaRegistroC190(item, dadosNfItemIcms, valorIpi, registroC100Dto, tipoContribuinte, dadosOdc, tipoNota);
            
            return listaRegistrosC170;
        }
    }
}
