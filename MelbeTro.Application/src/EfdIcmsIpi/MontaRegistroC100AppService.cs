/*
 * Builds one SPED Fiscal C100 document record, with its child records, from a single invoice row
 * read dynamically, and appends it to the caller's list. It first derives the issuer and situation
 * codes from the invoice. For authorised invoices (status 1) it then walks the invoice items
 * through repositories that share one UnitOfWork context, hands each item to the C170 builder and
 * sums the per-item values into document totals. Those totals are written to the C100 according to
 * whether a debit/credit operation is linked. The item records, the C101 difal totals and the
 * C110/C113 records are gathered into the same DTO, while the caller's 0150 list is passed on to
 * the participant builder.
 */
namespace MelbeTro.Application.EfdIcmsIpi
{
    using MelbeTro.Data.Repositories;
    using MelbeTro.Data.UoW;
    using MelbeTro.Domain.DTO.SPED;
    using MelbeTro.Domain.Entities;
    using MelbeTro.Domain.Entities.SPED.SpedFiscal.Bloco0;
    using MelbeTro.Domain.Entities.SPED.SpedFiscal.BlocoC;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Holds no state of its own. Each call creates its own UnitOfWork, so calls share nothing
    /// except the lists passed in.
    /// </summary>
    public class MontaRegistroC100AppService
    {
        /// <summary>
        /// Returns the same listaRegistrosC100 it receives, with one new RegistroC100DTO appended
        /// on success. Because nota and dadosLocal are dynamic, a missing or mistyped member fails
        /// only at run time. Any exception is caught and thrown again to the caller.
        /// </summary>
        public static List<RegistroC100DTO> MontaRegistroC100(List<RegistroC100DTO> listaRegistrosC100, dynamic nota, dynamic dadosLocal, List<Registro0150> listaRegistro0150)
        {
            // Every repository below is built on this unit's context, so all lookups in one call
            // go through the same context.
            UnitOfWork uow = new UnitOfWork();
            try
            {
                List<Registro0190> regA190 = new List<Registro0190>();
                List<Registro0200> listaRegistro0200 = new List<Registro0200>();
                List<Registro0400> listaRegistro0400 = new List<Registro0400>();
                List<Registro0450> listaRegistro0450 = new List<Registro0450>();
                List<Registro0460> listaRegistro0460 = new List<Registro0460>();

                List<RegistroC110DTO> regC110 = new List<RegistroC110DTO>();
                List<RegistroC113> regC113 = new List<RegistroC113>();
                List<RegistroC195DTO> regC195 = new List<RegistroC195DTO>();
                List<RegistroC197> regC197 = new List<RegistroC197>();

                // Kept as a typed long so it can be used inside the item query's lambda, since an
                // expression tree cannot contain a dynamic operation.
                long IdNotaFiscal = nota.ntf_id;

                RegistroC100 registroC100 = new RegistroC100 { IndOper = nota.ntf_tipooperacao };

                SerieFiscalRepository serieRepository = new SerieFiscalRepository(uow.contexto);
                // With a fiscal series, the issuer indicator comes from the series. Without one it
                // is inferred: a destination document different from the establishment's own CNPJ
                // gives 1, and an equal one gives 0.
                if (nota.ser_id != null)
                {
                    SerieFiscal serie = serieRepository.BuscarPorId(nota.ser_id);
                    registroC100.IndEmit = serie.ser_emitentedocumento;
                }
                else
                {
                    if (nota.ntf_cnpjcpfdest != dadosLocal.loc_cnpj.Numero)
                    {
                        registroC100.IndEmit = 1;
                    }
                    else
                    {
                        registroC100.IndEmit = 0;
                    }
                }

                OperacaoDebitoCredito operacaoDebitoCredito = null;
                // Loaded only when the invoice references an operation; otherwise it stays null.
                // That null later decides which totals the C100 receives, and it is also passed to
                // the 0400 and C170 builders.
                if (nota.odc_id != null)
                {
                    OperacaoDebitoCreditoRepository operacaoDebitorepository = new OperacaoDebitoCreditoRepository(uow.contexto);
                    operacaoDebitoCredito = operacaoDebitorepository.BuscarPorId((long)nota.odc_id);
                }

                registroC100.CodMod = nota.ntf_modelo;
                // Status 1 maps to situation 0, status 2 to 2 and status 3 to 4. Any other status
                // leaves CodSit untouched. Every status other than 1 skips the participant, dates,
                // items and totals.
                if(nota.ntf_status == 1)
                {
                    registroC100.CodSit = 0;
                    // For invoice types 2 and 3 with no linked person, the participant code is the
                    // destination CNPJ/CPF itself; otherwise it is the person id as text.
                    if((nota.ntf_tiponota == 3 || nota.ntf_tiponota == 2) && nota.pes_id == null)
                    {
                        registroC100.CodPart = nota.ntf_cnpjcpfdest;
                    }
                    else
                    {
                        registroC100.CodPart = nota.pes_id.ToString();
                    }

                    registroC100.DtDoc = nota.ntf_dataemissao;
                    // Operation type 1 uses the emission date as the entry/exit date; any other
                    // type uses the recorded exit/entry date and time.
                    if(nota.ntf_tipooperacao == 1)
                    {
                        registroC100.DtEs = nota.ntf_dataemissao;
                    }
                    else
                    {
                        registroC100.DtEs = nota.ntf_dhsaient;
                    }

                    // The participant code chosen above is handed, with the invoice, to the 0150
                    // builder together with the caller's 0150 list.
                    MontaRegistro0150AppService.MontaRegistro0150(listaRegistro0150, nota, registroC100.CodPart);
                }
                else
                {
                    if(nota.ntf_status == 2)
                    {
                        registroC100.CodSit = 2;
                    }
                    else
                    {
                        if(nota.ntf_status == 3)
                        {
                            registroC100.CodSit = 4;
                        }
                    }
                }

                // Series, number and access key are set for every status, so non-authorised
                // documents still carry their identification.
                registroC100.Ser = nota.ntf_serie.ToString();
                registroC100.NumDoc = nota.ntf_numero.ToString();
                registroC100.ChvNfe = nota.ntf_chavenfe;

                // When IND_EMIT is 1 and IND_OPER is 0, the 0400 builder is called here and again
                // for each item, with the same arguments each time.
                if(registroC100.IndEmit == 1 && registroC100.IndOper == 0)
                {
                    listaRegistro0400 = MontaRegistro0400AppService.MontaRegistro0400(listaRegistro0400, nota.ope_id, nota.ntf_tiponota,operacaoDebitoCredito);
                }

                NotaFiscalItemRepository notaFiscalItemRepository = new NotaFiscalItemRepository(uow.contexto);
                // Materialised so the item loop runs over a list rather than the open query.
                var listaNotaFiscalItem = notaFiscalItemRepository.Consultar(ni => ni.ntf_id == IdNotaFiscal).ToList();
                int numItem = 1;

                // Running totals over the items. Each starts at zero, so an authorised invoice
                // with no items yields zero totals.
                decimal valorNota = 0;
                decimal valorMercadoria = 0;
                decimal vlDesconto = 0;

                decimal vlOutrasDespesas = 0;
                decimal vlSeguro = 0;
                decimal vlFrete = 0;
                decimal vlBaseIcms = 0;

                decimal vlIcms = 0;
                decimal vlBcst = 0;
                decimal vlIcmsst = 0;
                decimal vlIpi = 0;
                decimal vlPis = 0;
                decimal vlCofins = 0;
                Produto produto = null;
                ProdutoRepository produtoRepository = new ProdutoRepository(uow.contexto);
                NfItemIpiRepository nfItemIpiRepository = new NfItemIpiRepository(uow.contexto);
                NfItemPisRepository nfItemPisRepository = new NfItemPisRepository(uow.contexto);
                NfItemCofinsRepository nfItemCofinsRepository = new NfItemCofinsRepository(uow.contexto);
                NfItemDifalRepository nfItemDifalRepository = new NfItemDifalRepository(uow.contexto);
                List<RegistroC170DTO> listaregistroC170DTO = new List<RegistroC170DTO>();
                RegistroC101 registroC101 = new RegistroC101();
                RegistroC100DTO regC100DTO = new RegistroC100DTO();
                // Difal sums across items: origin ICMS, destination ICMS and the FCP amount, later
                // passed to the C101 builder.
                decimal valorOrigem = 0;
                decimal valorDestino = 0;
                decimal? valorFcp = 0;

                if (nota.ntf_status == 1)
                {
                    NfItemDifal nfItemDifal = null;
                    foreach (var notaItem in listaNotaFiscalItem)
                    {
                        long idNotaFiscalItem = notaItem.nfi_id;
                        NfItemIcmsRepository nfItemIcmsRepository = new NfItemIcmsRepository(uow.contexto);
                        var nfItemIcms = nfItemIcmsRepository.Buscar(icms => icms.nfi_id == notaItem.nfi_id);

                        // An item with no ICMS row gets an empty one, so the reads below see nulls
                        // and count them as zero.
                        if (nfItemIcms == null)
                        {
                            nfItemIcms = new NfItemIcms();
                        }

                        // The item's own product, or none when the item has no product id.
                        if (notaItem.pro_id != null)
                        {
                            produto = produtoRepository.BuscarPorId((long)notaItem.pro_id);
                        }
                        else
                        {
                            produto = null;
                        }

                        // A destination document of 11 characters is a CPF. Difal rows are looked
                        // up only for such invoices going to a state other than the
                        // establishment's. The test depends only on the invoice, so every item of
                        // such an invoice is looked up, and an item without a row sets nfItemDifal
                        // back to null.
                        if(nota.ntf_cnpjcpfdest != null && nota.ntf_cnpjcpfdest.Length == 11)
                        {
                            if(nota.ntf_ufdest != dadosLocal.loc_inscricaoestadual.UfEstado)
                            {
                                nfItemDifal = nfItemDifalRepository.Buscar(di => di.nfi_id == notaItem.nfi_id);
                            }
                        }

                        if (nfItemDifal != null)
                        {
                            valorOrigem = valorOrigem + nfItemDifal.nid_valoricmuforigem;
                            valorDestino = valorDestino + nfItemDifal.nid_valoricmufdestino;
                            valorFcp = valorFcp + nfItemDifal.nid_valorfcp;
                        }

                        // The C170 builder gets the item number, ICMS row, product and operation.
                        // It is also given listaregistroC170DTO, whose entries are later copied
                        // into regC100DTO.regC170.
                        MontaRegistroC170AppService.MontaRegistroC170(listaregistroC170DTO, notaItem, numItem, nota.ntf_tiponota, nota.ope_id, nfItemIcms, produto, operacaoDebitoCredito, dadosLocal.loc_tipocontribuinte, regC100DTO);

                        if (registroC100.IndEmit == 1 && registroC100.IndOper == 0)
                        {
                            listaRegistro0400 = MontaRegistro0400AppService.MontaRegistro0400(listaRegistro0400, nota.ope_id, nota.ntf_tiponota,operacaoDebitoCredito);
                        }

                        // Nullable amounts on the ICMS and item rows count as zero.
                        decimal valorIcmsSt = nfItemIcms.nig_valoricmsst != null ? (decimal)nfItemIcms.nig_valoricmsst : 0;
                        decimal valorDesconto = notaItem.nfi_valordesconto != null ? (decimal)notaItem.nfi_valordesconto : 0;
                        decimal valorSeguro = notaItem.nfi_valorseguro != null ? (decimal)notaItem.nfi_valorseguro : 0;
                        decimal valorFrete = notaItem.nfi_valorfrete != null ? (decimal)notaItem.nfi_valorfrete : 0;
                        decimal valorOutros = notaItem.nfi_valoroutros != null ? (decimal)notaItem.nfi_valoroutros : 0;

                        // The item's IPI, PIS and COFINS are read from its tax rows as C170 reads them.
                        decimal valorIpi = nfItemIpiRepository.Buscar(np => np.nfi_id == idNotaFiscalItem)?.npi_valoripi ?? 0;
                        var dadosNfItemPis = nfItemPisRepository.Buscar(ns => ns.nfi_id == idNotaFiscalItem);
                        var dadosNfItemCofins = nfItemCofinsRepository.Buscar(nc => nc.nfi_id == idNotaFiscalItem);
                        vlIpi = vlIpi + valorIpi;
                        // PIS and COFINS values count only when their row exists and has a
                        // percentage; a missing value then counts as zero.
                        vlPis = vlPis + (dadosNfItemPis?.nps_percpis != null ? dadosNfItemPis.nps_valorpis ?? 0 : 0);
                        vlCofins = vlCofins + (dadosNfItemCofins?.nco_perccofins != null ? dadosNfItemCofins.nco_valorcofins ?? 0 : 0);

                        // The document value adds per item: unit price times quantity, plus
                        // freight, other costs, insurance and ICMS ST, minus discount, plus the
                        // item's IPI. For example, 10 × 3 + 5 + 2 + 1 − 4 + 6 + 0 = 40.
                        valorNota = valorNota + ((decimal)notaItem.nfi_valorunitario * notaItem.nfi_qtde + valorFrete + valorOutros + valorSeguro - valorDesconto + valorIcmsSt + valorIpi);
                        // Purpose 3 keeps discount, freight, insurance and other costs out of the
                        // C100 totals, although they still enter the document value above.
                        if (nota.ntf_finalidade != 3)
                        {
                            vlDesconto = vlDesconto + valorDesconto;
                            vlFrete = vlFrete + valorFrete;
                            vlSeguro = vlSeguro + valorSeguro;
                            vlOutrasDespesas = vlOutrasDespesas + valorOutros;
                        }

                        // For establishment type 2, invoice type 1 and CST 10, 30 or 70, the item
                        // adds nothing to the ICMS and ST totals. Any other item adds its base,
                        // its ICMS net of deferred ICMS (100 with 40 deferred adds 60), its ST
                        // base and its ST value.
                        if (dadosLocal.loc_tipocontribuinte == 2 && nota.ntf_tiponota == 1 && (nfItemIcms.nig_cst == "10" || nfItemIcms.nig_cst == "70" || nfItemIcms.nig_cst == "30"))
                        {
                            vlBaseIcms = vlBaseIcms + 0;
                            vlIcms = vlIcms + 0;
                            vlBcst = vlBcst + 0;
                            vlIcmsst = vlIcmsst + 0;
                        }
                        else
                        {
                            decimal valorIcms = nfItemIcms.nig_valoricms != null ? (decimal)nfItemIcms.nig_valoricms : 0;
                            decimal valorIcmsDiferimento = nfItemIcms.nig_valoricmsdiferimento != null ? (decimal)nfItemIcms.nig_valoricmsdiferimento : 0;
                            vlBaseIcms = vlBaseIcms + (nfItemIcms.nig_valorbc != null ? (decimal)nfItemIcms.nig_valorbc : 0);
                            vlIcms = vlIcms + (valorIcms - valorIcmsDiferimento);
                            vlBcst = vlBcst + (nfItemIcms.nig_valorbcst != null ? (decimal)nfItemIcms.nig_valorbcst : 0);
                            vlIcmsst = vlIcmsst + valorIcmsSt;
                        }

                        // Merchandise value is unit price times quantity only, so the item in the
                        // example above adds 30 here against 40 to the document value.
                        valorMercadoria = valorMercadoria + ((decimal)notaItem.nfi_valorunitario * notaItem.nfi_qtde);
                    }

                    // A C101 is built only when origin plus destination difal exceeds zero, so an
                    // invoice without difal rows gets none.
                    if ((valorOrigem + valorDestino) > 0 )
                    {
                        RepositoryBase<RegistroE300DTO> _registroE300DTO = new RepositoryBase<RegistroE300DTO>(uow.contexto);
                        List<RegistroE300DTO> listaRegistrosE300DTO = new List<RegistroE300DTO>();
                       
                        registroC101 = MontaRegistroC101AppService.MontaRegistroC101(valorOrigem,valorDestino,valorFcp);
                        regC100DTO.regC101.Add(registroC101);
                    }

                }

                if (nota.ntf_status == 1)
                {
                    registroC100.VlDoc = valorNota;
                    registroC100.VlMerc = valorMercadoria;
                    registroC100.IndFrt = nota.ntf_modalidadefrete;

                    // Without an operation, all totals are written, and abatement, PIS ST and
                    // COFINS ST are zero. With an operation lacking taj_id, only the ICMS base and
                    // value are written, plus ST for type 2. With a taj_id, none of these totals
                    // are set; only document value, merchandise value and freight mode are.
                    if(operacaoDebitoCredito == null)
                    {
                        registroC100.VlDesc = vlDesconto;
                        registroC100.VlAbatNt = 0;
                        registroC100.VlFrt = vlFrete;
                        registroC100.VlSeg = vlSeguro;
                        registroC100.VlOutDa = vlOutrasDespesas;
                        registroC100.VlBcIcms = vlBaseIcms;
                        registroC100.VlIcms = vlIcms;
                            
                        // ST totals are reported only for establishment type 2; other types get
                        // zero.
                        if(dadosLocal.loc_tipocontribuinte == 2)
                        {
                            registroC100.VlBcIcmsSt = vlBcst;
                            registroC100.VlIcmsSt = vlIcmsst;
                        }
                        else
                        {
                            registroC100.VlBcIcmsSt = 0;
                            registroC100.VlIcmsSt = 0;
                        }
                        registroC100.VlIpi = vlIpi;
                        registroC100.VlPis = vlPis;
                        registroC100.VlCofins = vlCofins;
                        registroC100.VlPisSt = 0;
                        registroC100.VlCofinsSt = 0;
                    }
                    else if (operacaoDebitoCredito.taj_id == null)
                    {
                        registroC100.VlBcIcms = vlBaseIcms;
                        registroC100.VlIcms = vlIcms;

                        if (dadosLocal.loc_tipocontribuinte == 2)
                        {
                            registroC100.VlBcIcmsSt = vlBcst;
                            registroC100.VlIcmsSt = vlIcmsst;
                        }
                    }
                }

                regC100DTO.regC100 = registroC100;

                // Each item DTO joins the C100. For IND_EMIT 1 with IND_OPER 0, its unit (0190)
                // and product (0200) records are also built inside that item DTO.
                foreach (var registroC170 in listaregistroC170DTO)
                {
                    regC100DTO.regC170.Add(registroC170);
                    if (registroC100.IndEmit == 1 && registroC100.IndOper == 0)
                    {
                        MontaRegistro0190AppService.MontaRegistro0190(registroC170.reg0190, registroC170.regC170.Unid);
                        // The product is fetched again from the item code, so CodItem must parse
                        // as a long, or Convert.ToInt64 throws.
                        MontaRegistro0200AppService.MontaRegistro0200(registroC170.reg0200, registroC170.regC170.CodItem, produtoRepository.BuscarPorId(Convert.ToInt64(registroC170.regC170.CodItem)), registroC170.regC170.DescrCompl, registroC170.regC170.Unid, registroC170.regC170.AliqIcms);
                    }
                }

                // Montando Registro 110 e 113
                if (nota.ntf_status == 1)
                {
                    // Purpose 4 adds C110 records built with code 4 and C113 records for this
                    // invoice id, both copied into the DTO.
                    if (nota.ntf_finalidade == 4)
                    {
                        MontaRegistroC110AppService.MontaRegistroC110(regC110, 4);
                        MontaRegistroC113AppService.MontaRegistroC113(regC113, nota.ntf_id);
                        foreach (RegistroC110DTO rC110 in regC110)
                        {
                            regC100DTO.regC110.Add(rC110);
                        }

                        foreach (var rC113 in regC113)
                        {
                            regC100DTO.regC113.Add(rC113);
                        }
                    }

                    foreach (var rC195 in regC195)
                    {
                        regC100DTO.regC195.Add(rC195);
                    }

                    foreach (var rC197 in regC197)
                    {
                        regC100DTO.regC197.Add(rC197);
                    }
                }

                // The DTO is appended even for non-authorised invoices. Their C100 then holds only
                // the identification, model, situation and indicator fields.
                listaRegistrosC100.Add(regC100DTO);
                regC195 = new List<RegistroC195DTO>();
                regC197 = new List<RegistroC197>();

                return listaRegistrosC100;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }
}
