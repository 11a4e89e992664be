/*
 * Turns the item list of a dynamic transfer-invoice payload into saved invoice items, each with
 * its PIS, COFINS and ICMS child records. For every incoming item it loads the product and its
 * NCM, resolves a CEST, saves the item, then saves tax records keyed on the saved item's nfi_id.
 * ICMS figures come from an IcmsOrigemDestino rule matched by ICMS group and origin/destination
 * state. Substitution codes also use an MvaOrigemDestino rule matched by NCM and the same states.
 * The issuer's emp_regimetributario decides whether a regular ICMS record or a Simples record is
 * written, and every repository works on the same _contexto.
 */
using System;
using System.Collections.Generic;
using MelbeTro.Domain.Entities;
using MelbeTro.Data.Repositories;
using MelbeTro.Data;
using System.Net.Http;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Domain.Interfaces.Repositories;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Services.Impostos;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Services;
namespace MelbeTro.Application
{
    public partial class NotaFiscalTransferenciaAppService : INotaFiscalTransferenciaAppService
    {
        /// <summary>
        /// Builds and saves one NotaFiscalItem per entry of listaItemNotaFiscal and returns them in
        /// input order. The payload is dynamic, so a missing member or a value that cannot be cast
        /// (pro_id, icm_id.icm_id, nfi_qtde and so on) fails at run time, not at compile time. Each
        /// record goes through Salvar as soon as it is inserted, so when a later item throws, the
        /// records of earlier items have already been saved.
        /// </summary>
        private
        List<NotaFiscalItem> IncluirItensNotaFiscalTransferencia(dynamic notaFiscalTransferencia)
        {
            NotaFiscalItemRepository notaFiscalItemRepository = new NotaFiscalItemRepository(_contexto);
            List<NotaFiscalItem> listaItensAdicionados = new List<NotaFiscalItem>();
            // Position written into each item; it starts at 1 and rises only after an item is
            // saved, so three items get positions 1, 2 and 3.
            int posicaoProduto = 1;
            foreach (dynamic itemNotaFiscal in notaFiscalTransferencia.listaItemNotaFiscal)
            {
                ProdutoRepository produtoRepository = new ProdutoRepository(_contexto);
                var produto = produtoRepository.BuscarPorId((long)itemNotaFiscal.pro_id);
                NcmRepository ncmRepository = new NcmRepository(_contexto);
                // The product's ncm_id goes through ToString and long.Parse, so it must print as a
                // whole number for the NCM lookup to run.
                var ncm = ncmRepository.BuscarPorId(long.Parse(produto.ncm_id.ToString()));
                CFOP cfop = new CFOP((string)itemNotaFiscal.nfi_cfop);
                // Freight, insurance, discount and other charges are optional in the payload; a
                // null becomes zero so the item and the ICMS and ICMS-ST calculations below always
                // receive a number.
                decimal nfi_valorfrete = itemNotaFiscal.nfi_valorfrete != null ? itemNotaFiscal.nfi_valorfrete : decimal.Zero;
                decimal nfi_valorseguro = itemNotaFiscal.nfi_valorseguro != null ? itemNotaFiscal.nfi_valorseguro : decimal.Zero;
                decimal nfi_valordesconto = itemNotaFiscal.nfi_valordesconto != null ? itemNotaFiscal.nfi_valordesconto : decimal.Zero;
                decimal nfi_valoroutros = itemNotaFiscal.nfi_valoroutros != null ? itemNotaFiscal.nfi_valoroutros : decimal.Zero;
                CestNcmRepository cestNcmRepository = new CestNcmRepository(_contexto);
                // The item reads cestNcm.cet_id below, so this starts as an empty instance for the
                // case where no CEST is found.
                CestNcm cestNcm = new CestNcm();
                if (produto.cen_id != null)
                {
                    cestNcm = cestNcmRepository.BuscarPorId(produto.cen_id.Value);
                }
                else
                {
                    // With no CEST on the product, tries ever shorter prefixes of the NCM code and
                    // keeps the first match: for an 8-character code it searches the first 8
                    // characters, then 7, 6 and so on. The loop condition stays true while i
                    // counts down, so only the i < 0 check or a match ends the loop.
                    for (int i = ncm.ncm_codigo.CodigoNcm.Length; i <= ncm.ncm_codigo.CodigoNcm.Length; i--)
                    {
                        if (i < 0)
                        {
                            break;
                        }
                        string ncmBusca = ncm.ncm_codigo.CodigoNcm.Substring(0, i);
                        cestNcm = cestNcmRepository.Buscar(c => c.cen_ncm.CodigoNcm == ncmBusca);
                        if (cestNcm != null)
                        {
                            break;
                        }
                    }
                    // No prefix matched, so the search left cestNcm null; an empty instance takes
                    // its place so cet_id can still be read.
                    if (cestNcm == null)
                    {
                        cestNcm = new CestNcm();
                    }
                }


                // Ids, EAN, CFOP, unit, quantity and unit price come from the payload, the NCM
                // code and FCI from the product, and the CEST id from the search above.
                NotaFiscalItem notaFiscalItem = new NotaFiscalItem(
                    (long)notaFiscalTransferencia.ntf_id,
                    (long)itemNotaFiscal.pro_id,
                    (long?)itemNotaFiscal.prg_id,
                    (long)itemNotaFiscal.icm_id.icm_id,
                    null,
                    null,
                    cestNcm.cet_id,
                    posicaoProduto,
                    (string)itemNotaFiscal.pro_ean,
                    ncm.ncm_codigo,
                    "",
                    cfop,
                    (string)itemNotaFiscal.ump_id,
                    (decimal)itemNotaFiscal.nfi_qtde,
                    (decimal)itemNotaFiscal.nfi_valorunitario,
                    nfi_valorfrete,
                    nfi_valorseguro,
                    nfi_valordesconto,
                    nfi_valoroutros,
                    true,
                    "",
                    0,
                    produto.pro_fci,
                    (string)itemNotaFiscal.nfi_informacaoadicional,
                    null,
                    null,
                    null,
                    "",
                    null,
                    null,
                    null,
                    decimal.Zero,
                    decimal.Zero,
                    "",
                    null,
                    null
                );
                // Saved before any tax record is built: the PIS, COFINS and ICMS records below all
                // take notaFiscalItem.nfi_id, which is read only after this save.
                notaFiscalItemRepository.Inserir(notaFiscalItem);
                notaFiscalItemRepository.Salvar();
                posicaoProduto = posicaoProduto + 1;
                listaItensAdicionados.Add(notaFiscalItem);


                // Gross value is quantity times unit price, e.g. 3 × 10.00 = 30.00; it feeds both
                // the ICMS and the ICMS-ST calculation.
                decimal? nfi_valorbruto = notaFiscalItem.nfi_qtde * notaFiscalItem.nfi_valorunitario;
                long nfp_id = notaFiscalItem.nfi_id;
                // PIS is written with the fixed code "49" and all amounts zero; with base and rate
                // both zero, the computed value is 0 × 0 / 100 = 0.
                string tpi_id = "49";
                decimal nfp_valorbasepis = decimal.Zero;
                decimal nfp_percentualpis = decimal.Zero;
                decimal nfp_valorpis = (nfp_valorbasepis * nfp_percentualpis) / 100;
                decimal nfp_valorpisretido = decimal.Zero;
                NfItemPis nfitempis = new NfItemPis(
                    nfp_id,
                    tpi_id,
                    nfp_valorbasepis,
                    nfp_percentualpis,
                    nfp_valorpis,
                    nfp_valorpisretido,
                    decimal.Zero
                    );
                NfItemPisRepository nfitempisrepository = new NfItemPisRepository(_contexto);
                nfitempisrepository.Inserir(nfitempis);
                nfitempisrepository.Salvar();
                // COFINS mirrors PIS: same item id, same fixed code, all amounts zero. The braces
                // below only limit the scope of the COFINS record and its repository.
                long nfc_id = notaFiscalItem.nfi_id;
                string tic_id = "49";
                decimal nfc_valorbasecofins = decimal.Zero;
                decimal nfc_percentualcofins = decimal.Zero;
                decimal nfc_valorcofins = decimal.Zero;
                decimal nfc_valorcofinsretido = decimal.Zero;
                {
                    NfItemCofins nfitemcofins = new NfItemCofins(
                        nfc_id,
                        tic_id,
                        nfc_valorbasecofins,
                        nfc_percentualcofins,
                        nfc_valorcofins,
                        nfc_valorcofinsretido,
                        decimal.Zero
                        );
                    NfItemCofinsRepository nfitemcofinsrepository = new NfItemCofinsRepository(_contexto);
                    nfitemcofinsrepository.Inserir(nfitemcofins);
                    nfitemcofinsrepository.Salvar();
                }
                IcmsOrigemDestinoRepository icmsOrigemDestinoRepository = new IcmsOrigemDestinoRepository(_contexto);
                // State codes for the rule lookups: destination from the recipient's address,
                // origin from the issuing company.
                string ufDestino = (string)notaFiscalTransferencia.dadosDestinatario.loc_id.endereco.est_sigla;
                string ufOrigem = (string)notaFiscalTransferencia.dadosContribuinte.est_sigla;
                // These stay zero unless a matching rule and calculation below set them, and are
                // then passed unchanged to the ICMS record.
                decimal iod_percmva = decimal.Zero;
                decimal iod_percicmsstretido = decimal.Zero;
                decimal iod_percaliquotafcpufdest = decimal.Zero;
                decimal iod_percfcp = decimal.Zero;
                decimal valorbaseicms = decimal.Zero;
                decimal valoricms = decimal.Zero;
                // Looks up the ICMS rule for this item's ICMS group and origin/destination state
                // pair. Without a rule, the regime-3 record below gets no CST and NfItemIcms
                // refuses it.
                IcmsOrigemDestino icmsOrigemDestino = icmsOrigemDestinoRepository.Buscar(
                        ic => ic.icm_id == notaFiscalItem.icm_id
                        && ic.iod_ufdestino == ufDestino
                        && ic.iod_uforigem == ufOrigem);
                // Regular ICMS is computed only for the CST codes listed; for any other CST, or
                // with no rule, valoricms and valorbaseicms stay zero. Calcular takes the gross
                // value, freight, other charges, discount, base-reduction percent and ICMS rate,
                // and its result gives the tax value at index 0 and the base at index 1.
                if (icmsOrigemDestino != null)
                {
                    if (icmsOrigemDestino.cst_id == "00" || icmsOrigemDestino.cst_id == "10" || icmsOrigemDestino.cst_id == "20" || icmsOrigemDestino.cst_id == "70" || icmsOrigemDestino.cst_id == "51" || icmsOrigemDestino.cst_id == "90")
                    {
                        var icms = MelbeTro.Domain.Services.Impostos.CalculoICMS.Calcular(nfi_valorbruto, notaFiscalItem.nfi_valorfrete, notaFiscalItem.nfi_valoroutros, decimal.Zero, notaFiscalItem.nfi_valordesconto, icmsOrigemDestino.iod_percicmsreducaobc, icmsOrigemDestino.iod_percicms);
                        valoricms = icms[0];
                        valorbaseicms = icms[1];

                    }

                }
                // ICMS-ST for regime-3 issuers, only for the listed CST codes and only when an MVA
                // rule exists for the product's NCM and the state pair; otherwise the ST fields
                // stay zero. mva_ajustado must hold a value here, as .Value is read.
                if ((int)notaFiscalTransferencia.dadosContribuinte.emp_regimetributario == 3 && icmsOrigemDestino != null)
                {
                    if (icmsOrigemDestino.cst_id == "10" || icmsOrigemDestino.cst_id == "30" || icmsOrigemDestino.cst_id == "70" || icmsOrigemDestino.cst_id == "90")
                    {
                        MvaOrigemDestinoRepository mvaOrigemDestinoRepository = new MvaOrigemDestinoRepository(_contexto);
                        var mvaOrigemDestino = mvaOrigemDestinoRepository.Buscar(m => m.ncm_id == produto.ncm_id && m.mva_uforigem == ufOrigem && m.mva_ufdestino == ufDestino);
                        if (mvaOrigemDestino != null)
                        {
                        var objetoImpostoSt = MelbeTro.Domain.Services.Impostos.CalculoICMSST.CalcularST(
                            nfi_valorbruto,
                            notaFiscalItem.nfi_valorfrete,
                            notaFiscalItem.nfi_valoroutros,
                            decimal.Zero,
                            notaFiscalItem.nfi_valordesconto,
                            icmsOrigemDestino.iod_percicmsreducaobc,
                            icmsOrigemDestino.iod_percicms,
                            mvaOrigemDestino.mva_percaliquotaicmsreducao,
                            mvaOrigemDestino.mva_percmva,
                            mvaOrigemDestino.mva_ajustado.Value,
                            mvaOrigemDestino.mva_percaliquotaicms,
                            ufOrigem,
                            ufDestino,
                            (int)notaFiscalTransferencia.dadosContribuinte.emp_regimetributario
                            );
                        // Index 0 of the ST result goes to iod_percicmsstretido and index 1 to
                        // iod_percaliquotafcpufdest; iod_percfcp comes from the MVA rule's
                        // mva_percaliquotaicmsreducao, or zero when that is null.
                        iod_percmva = mvaOrigemDestino.mva_percmva;
                        iod_percicmsstretido = objetoImpostoSt[0];
                        iod_percaliquotafcpufdest = objetoImpostoSt[1];
                        iod_percfcp = mvaOrigemDestino.mva_percaliquotaicmsreducao != null ? mvaOrigemDestino.mva_percaliquotaicmsreducao.Value : decimal.Zero;
                        }
                    }
                    if (icmsOrigemDestino.cst_id == "51")
                    {
                        var diferimento = CalculoDiferimento.Calcular(valorbaseicms, icmsOrigemDestino.iod_percdiferimentoicms);
                    }

                }
                // Same ST calculation for issuers in regime 1 or with emp_enquadramentofiscal 2,
                // keyed on the rule's CSOSN instead of its CST. A regime-3 issuer with
                // enquadramento 2 and a matching CSOSN passes both blocks, and this later one
                // overwrites the ST values.
                if (((int)notaFiscalTransferencia.dadosContribuinte.emp_regimetributario == 1 || (int)notaFiscalTransferencia.dadosContribuinte.emp_enquadramentofiscal == 2)
                    && icmsOrigemDestino != null && (icmsOrigemDestino.cso_id == "201" || icmsOrigemDestino.cso_id == "202" || icmsOrigemDestino.cso_id == "203" || icmsOrigemDestino.cso_id == "900")
                    )
                {
                    MvaOrigemDestinoRepository mvaOrigemDestinoRepository = new MvaOrigemDestinoRepository(_contexto);
                    var mvaOrigemDestino = mvaOrigemDestinoRepository.Buscar(m => m.ncm_id == produto.ncm_id && m.mva_uforigem == ufOrigem && m.mva_ufdestino == ufDestino);
                    if (mvaOrigemDestino != null)
                    {
                    var objetoImpostoSt = MelbeTro.Domain.Services.Impostos.CalculoICMSST.CalcularST(
                        nfi_valorbruto,
                        notaFiscalItem.nfi_valorfrete,
                        notaFiscalItem.nfi_valoroutros,
                        decimal.Zero,
                        notaFiscalItem.nfi_valordesconto,
                        icmsOrigemDestino.iod_percicmsreducaobc,
                        icmsOrigemDestino.iod_percicms,
                        mvaOrigemDestino.mva_percaliquotaicmsreducao,
                        mvaOrigemDestino.mva_percmva,
                        mvaOrigemDestino.mva_ajustado.Value,
                        mvaOrigemDestino.mva_percaliquotaicms,
                        ufOrigem,
                        ufDestino,
                        (int)notaFiscalTransferencia.dadosContribuinte.emp_regimetributario
                        );

                    iod_percmva = mvaOrigemDestino.mva_percmva;
                    iod_percicmsstretido = objetoImpostoSt[0];
                    iod_percaliquotafcpufdest = objetoImpostoSt[1];
                    iod_percfcp = mvaOrigemDestino.mva_percaliquotaicmsreducao != null ? mvaOrigemDestino.mva_percaliquotaicmsreducao.Value : decimal.Zero;
                    }
                }

                // Regime 3 writes a regular NfItemIcms; any other regime writes NfItemIcmsSimples.
                // With no rule, the null-conditional reads pass null for CST, rate, base reduction
                // and deferral percent.
                if ((int)notaFiscalTransferencia.dadosContribuinte.emp_regimetributario == 3)
                {
                    // orm_id must be an integer string for int.Parse, and that number is cast to
                    // OrigemMercadoria. valorbaseicms fills two argument positions.
                    NfItemIcms icms = new NfItemIcms(
                        notaFiscalItem.nfi_id,
                        (OrigemMercadoria)int.Parse(produto.orm_id),
                        icmsOrigemDestino?.cst_id,
                        ModalidadeBaseCalculo.ValorOperacao,
                        valoricms,
                        icmsOrigemDestino?.iod_percicms,
                        valorbaseicms,
                        ModalidadeBaseCalculoST.ValorOperacao,
                        iod_percmva,
                        iod_percfcp,
                        iod_percicmsstretido,
                        decimal.Zero,
                        iod_percaliquotafcpufdest,
                        icmsOrigemDestino?.iod_percicmsreducaobc,
                        decimal.Zero,
                        MotivoDesoneracao.NaoDefinido,
                        valorbaseicms,
                        icmsOrigemDestino?.iod_percdiferimentoicms,
                        decimal.Zero,
                        decimal.Zero,
                        decimal.Zero,
                        null,
                        null
                    );
                    //INSERIR O NOTA FISCAL ICMS
                    NfItemIcmsRepository nfItemIcmsRepository = new NfItemIcmsRepository(_contexto);
                    nfItemIcmsRepository.Inserir(icms);
                    nfItemIcmsRepository.Salvar();
                }
                else
                {
                    // Looks up the same state pair again, restricted to rows with a CSOSN. If no
                    // such row exists, csosn is left null.
                    var csosn = icmsOrigemDestinoRepository.Buscar(ic => ic.icm_id == notaFiscalItem.icm_id
                        && ic.iod_ufdestino == ufDestino
                        && ic.iod_uforigem == ufOrigem && ic.cso_id != null)?.cso_id;
                    NfItemIcmsSimples IcmsSimples;
                    try
                    {
                        // The Simples record takes its ICMS rate and value from the payload's
                        // nig_percicms and nig_valoricms rather than from the rule, while the
                        // valoricms computed above fills two other arguments.
                        IcmsSimples = new NfItemIcmsSimples(
                            notaFiscalItem.nfi_id,
                            (OrigemMercadoria)int.Parse(produto.orm_id),
                            csosn,
                            (decimal?)itemNotaFiscal.nig_percicms,
                            (decimal?)itemNotaFiscal.nig_valoricms,
                            ModalidadeBaseCalculoST.MargemValorAgregado,
                            iod_percmva,
                            iod_percfcp,
                            iod_percicmsstretido,
                            decimal.Zero,
                            iod_percaliquotafcpufdest,
                            decimal.Zero,
                            decimal.Zero,
                            ModalidadeBaseCalculo.ValorOperacao,
                            valoricms,
                            icmsOrigemDestino?.iod_percicmsreducaobc,
                            icmsOrigemDestino?.iod_percicms,
                            valoricms,
                            null,
                            null
                        );
                    }
                    catch (Exception ex)
                    {
                        // A constructor failure is rethrown with the item's pro_descricao in front
                        // of the message and the original exception kept as inner, so the caller
                        // can tell which item was rejected.
                        throw new Exception("Item: " + itemNotaFiscal.pro_descricao + "\n" + ex.Message, ex);
                    }
                    NfItemIcmsSimplesRepository nfItemIcmsSimplesRepository = new NfItemIcmsSimplesRepository(_contexto);
                    nfItemIcmsSimplesRepository.Inserir(IcmsSimples);
                    nfItemIcmsSimplesRepository.Salvar();

                }


            }

            // Items come back in payload order, each already saved together with its tax records.
            return listaItensAdicionados;

        }
    }
}
