/*
 * Turns the items of an incoming transfer invoice, passed in as a dynamic object, into stored
 * invoice items and posts each one into stock. For every input item the method looks up the
 * product and its NCM, then inserts and commits the NotaFiscalItem. It adds zero-valued PIS and
 * COFINS rows, and copies the ICMS figures from the matching outgoing-invoice item into a new ICMS
 * row whose kind depends on the contributor's regime code. That ICMS value feeds the
 * EstoqueAppService cost calculations, and the stock entry they produce is linked back to the
 * item. Each step commits through its own repository and fresh MelbeTroContext, so this method
 * rolls nothing back when a later step throws.
 */
using System.Collections.Generic;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Domain.Interfaces.Application;

namespace MelbeTro.Application
{
    public partial class NotaFiscalTransferenciaAppService : INotaFiscalTransferenciaAppService
    {

        /// <summary>
        /// Expects the dynamic argument to expose loc_id, ntf_id,
        /// dadosContribuinte.emp_regimetributario and listaItemNotaFiscal. Each list entry must
        /// carry pro_id, nfi_cfop, nfi_qtde, nfi_valorunitario, nfi_numeroitem, icm_id.icm_id and
        /// nfi_idSaida, while freight, insurance, discount, other charges and the purchase-order
        /// item number may be null. An empty item list returns an empty result after only the
        /// location lookup.
        /// </summary>
        private List<NotaFiscalItem> IncluirItensNotaFiscalTransferenciaEntrada(dynamic notaFiscalTransferencia)
        {
            // These two repositories span the whole loop: the item repository serves both the
            // first insert and the final re-read and edit of each item, and the invoice repository
            // supplies the invoice number for the stock entry.
            NotaFiscalItemRepository notaFiscalItemRepository = new NotaFiscalItemRepository(new Data.Context.MelbeTroContext());
            NotaFiscalRepository notaFiscalRepository = new NotaFiscalRepository(new Data.Context.MelbeTroContext());

            // The location fixes both the company whose costs are computed (local.emp_id) and the
            // stock location that every entry is posted to.
            long locId = notaFiscalTransferencia.loc_id;
            List<NotaFiscalItem> listaNotaFiscalItem = new List<NotaFiscalItem>();

            LocalAppService localAppService = new LocalAppService(null);

            // Looked up once before the loop, since every item of the transfer enters the same
            // location.
            Local local = localAppService.BuscarLocal(locId);

            foreach (dynamic itemNotaFiscal in notaFiscalTransferencia.listaItemNotaFiscal)
            {
                // Product and NCM repositories get a new context per item; the product supplies
                // the NCM id, the FCI code and the origin code parsed further down.
                ProdutoRepository produtoRepository = new ProdutoRepository(new Data.Context.MelbeTroContext());

                Produto produto = produtoRepository.BuscarPorId((long)itemNotaFiscal.pro_id);

                NcmRepository ncmRepository = new NcmRepository(new Data.Context.MelbeTroContext());
                // ncm_id is turned into text and parsed back to long, so a value that does not
                // parse throws here, before anything is written for this item.
                Ncm ncm = ncmRepository.BuscarPorId(long.Parse(produto.ncm_id.ToString()));

                #region Inicializa todos valores para o item da Nota Fiscal

                // The CFOP value object is built from the CFOP text sent with the input item, not
                // from the product.
                CFOP nfiCFOP = new CFOP((string)itemNotaFiscal.nfi_cfop);

                decimal nfi_valorFrete = 0;
                // Optional charges default to 0: a null nfi_valorfrete leaves 0, while 12.50 is
                // cast to 12.50m; the same pattern covers insurance, discount, other charges and
                // the purchase-order item number.
                if (itemNotaFiscal.nfi_valorfrete != null) { nfi_valorFrete = (decimal)itemNotaFiscal.nfi_valorfrete; }

                decimal nfi_valorSeguro = 0;
                if (itemNotaFiscal.nfi_valorseguro != null) { nfi_valorSeguro = (decimal)itemNotaFiscal.nfi_valorseguro; }

                decimal nfi_valorDesconto = 0;
                if (itemNotaFiscal.nfi_valordesconto != null) { nfi_valorDesconto = (decimal)itemNotaFiscal.nfi_valordesconto; }

                decimal nfi_valorOutros = 0;
                if (itemNotaFiscal.nfi_valoroutros != null) { nfi_valorOutros = (decimal)itemNotaFiscal.nfi_valoroutros; }

                int nfi_numeroPedidocompra = 0;
                if (itemNotaFiscal.nfi_itempedidocompra != null) { nfi_numeroPedidocompra = (int)itemNotaFiscal.nfi_itempedidocompra; }

                // These fields are cast straight from the dynamic item with no null check, unlike
                // the optional charges above; prg_id is the only id cast to a nullable type.
                long pro_id = (long)itemNotaFiscal.pro_id;
                long? prg_id = (long?)itemNotaFiscal.prg_id;
                int nfi_numeroItem = (int)itemNotaFiscal.nfi_numeroitem;
                string pro_codigoBarras = (string)itemNotaFiscal.pro_ean;
                string ump_codigoProduto = (string)itemNotaFiscal.ump_id;
                // The NCM code comes from the product's NCM record rather than from the input
                // item.
                NCM nfi_ncm = ncm.ncm_codigo;
                string nfi_CEST = "";
                CFOP nfi_cfop = nfiCFOP;
                decimal nfi_qtde = (decimal)itemNotaFiscal.nfi_qtde;
                decimal? nfi_valorUnitario = (decimal)itemNotaFiscal.nfi_valorunitario;
                // Stock control is switched on for every transfer item, and CEST, vehicle chassis
                // and PIS/COFINS non-incidence type are left empty.
                bool nfi_controlaEstoque = true;
                string nfi_chassiVeiculo = "";
                int nfi_numeroItemPedidoCompra = nfi_numeroPedidocompra;
                string nfi_FCI = produto.pro_fci;
                string nfi_informacaoAdicional = (string)itemNotaFiscal.nfi_informacaoadicional;
                long icm_id = (long)itemNotaFiscal.icm_id.icm_id;
                long ntf_id = notaFiscalTransferencia.ntf_id;
                // The ICMS amounts on the item itself start null or 0; the actual ICMS figures are
                // written to the separate ICMS row built below.
                decimal? nfi_valorBCICMSST = null;
                decimal? nfi_valorBCICMS = null;
                decimal? nfi_percICMSReducao = null;
                decimal? nfi_valorICMS = null;
                decimal? nfi_valorICMSST = null;
                decimal? nfi_percICMSSTReducao = null;
                decimal nfi_valorBSTST = 0;
                decimal nfi_icmsStSubstituto = 0;
                string nfi_pisCofinsNaoIncidenteTipo = "";
                long? nfi_idNfiSaida = null;
                long? nfi_idNfi = null;

                // Positional constructor, so the argument order must follow NotaFiscalItem's
                // signature exactly; the null slots are passed for every item.
                NotaFiscalItem nfItem = new NotaFiscalItem(
                                                            ntf_id,
                                                            pro_id,
                                                            prg_id,
                                                            icm_id,
                                                            null,
                                                            null,
                                                            null,
                                                            nfi_numeroItem,
                                                            pro_codigoBarras,
                                                            nfi_ncm,
                                                            nfi_CEST,
                                                            nfi_cfop,
                                                            ump_codigoProduto,
                                                            nfi_qtde,
                                                            nfi_valorUnitario,
                                                            nfi_valorFrete,
                                                            nfi_valorSeguro,
                                                            nfi_valorDesconto,
                                                            nfi_valorOutros,
                                                            nfi_controlaEstoque,
                                                            nfi_chassiVeiculo,
                                                            nfi_numeroItemPedidoCompra,
                                                            nfi_FCI,
                                                            nfi_informacaoAdicional,
                                                            nfi_valorBCICMS,
                                                            nfi_percICMSReducao,
                                                            nfi_valorICMS,
                                                            null,
                                                            nfi_valorBCICMSST,
                                                            nfi_percICMSSTReducao,
                                                            nfi_valorICMSST,
                                                            nfi_valorBSTST,
                                                            nfi_icmsStSubstituto,
                                                            nfi_pisCofinsNaoIncidenteTipo,
                                                            nfi_idNfiSaida,
                                                            nfi_idNfi
                                                          );

                // Inserted and committed before anything else, because the PIS, COFINS and ICMS
                // rows and the final re-read all key on nfItem.nfi_id.
                notaFiscalItemRepository.Inserir(nfItem);
                notaFiscalItemRepository.Commit();

                // Added in input order, so the returned list lines up with listaItemNotaFiscal.
                listaNotaFiscalItem.Add(nfItem);

                #endregion

                #region Inclui itens de PIS e COFINS como 98

                // Each item gets one PIS row and one COFINS row with code "98" and every base,
                // rate and amount set to 0, each committed through its own repository.
                NfItemPisRepository nfItemPisRepository = new NfItemPisRepository(new Data.Context.MelbeTroContext());
                NfItemPis nfItemPis;

                nfItemPis = new NfItemPis(
                                                nfItem.nfi_id,
                                                "98",
                                                 0,
                                                 0,
                                                 0,
                                                 0,
                                                 0
                                               );
                nfItemPisRepository.Inserir(nfItemPis);
                nfItemPisRepository.Commit();

                NfItemCofinsRepository nfItemCofinsRepository = new NfItemCofinsRepository(new Data.Context.MelbeTroContext());
                NfItemCofins nfItemCofins = new NfItemCofins(
                                                nfItem.nfi_id,
                                                "98",
                                                 0,
                                                 0,
                                                 0,
                                                 0,
                                                 0
                                               );
                nfItemCofinsRepository.Inserir(nfItemCofins);
                nfItemCofinsRepository.Commit();

                #endregion

                #region Calcular ICMS e Custos.

                // The product's origin code is parsed to int and later cast to OrigemMercadoria
                // for the ICMS row. A non-numeric orm_id throws here, after the item and its
                // PIS/COFINS rows are already committed.
                int origem = int.Parse(produto.orm_id);
                IcmsOrigemDestinoRepository icmsOrigemDestinoRepository = new IcmsOrigemDestinoRepository(new Data.Context.MelbeTroContext());

                // Id of the matching item on the outgoing transfer invoice; its ICMS row is the
                // source of the values copied into the incoming one.
                long nfiIdSaida = itemNotaFiscal.nfi_idSaida;

                // Valores recuperados para calulo da entrada
                decimal valorIpi = 0;
                // IPI and ICMS-ST stay 0 for the cost calls; only valorIcms is filled, by
                // whichever ICMS branch runs.
                decimal valorIcmsSt = 0;
                decimal valorIcms = 0;

                // Regime code 3 reads and writes the full ICMS table, matched by CST; any other
                // code uses the Simples table, matched by CSOSN.
                if ((int)notaFiscalTransferencia.dadosContribuinte.emp_regimetributario == 3)
                {
                    NfItemIcmsRepository nfItemIcmsRepository = new NfItemIcmsRepository(new Data.Context.MelbeTroContext());

                    // Recupera origem do select na Nota Fiscal de Saída, com base na empresa origem.
                    NfItemIcms nfItemIcms = nfItemIcmsRepository.Buscar(nfi => nfi.nfi_id == nfiIdSaida);
                    // The ICMS rule is picked by the item's icm_id plus the CST of the outgoing
                    // row. The incoming row therefore keeps the outgoing CST while taking its
                    // rate, base reduction and deferral percentages from the rule.
                    IcmsOrigemDestino icmsOrigemDestino = icmsOrigemDestinoRepository.Buscar(ic => ic.icm_id == nfItem.icm_id
                                                                                                 && (ic.cst_id == nfItemIcms.nig_cst));
                    // Base, ICMS value, MVA, ST base reduction, ST base, ST value and operation
                    // ICMS are copied from the outgoing row. Rate, base reduction and deferral
                    // come from the rule, origin comes from the product, and the modalities are
                    // fixed to ValorOperacao and PrecoTabelado.
                    NfItemIcms tributacao = new NfItemIcms(
                                                                      nfItem.nfi_id,
                                                                      (OrigemMercadoria)origem,
                                                                      icmsOrigemDestino.cst_id,
                                                                      ModalidadeBaseCalculo.ValorOperacao,
                                                                      nfItemIcms.nig_valorbc,
                                                                      icmsOrigemDestino.iod_percicms,
                                                                      nfItemIcms.nig_valoricms,
                                                                      ModalidadeBaseCalculoST.PrecoTabelado,
                                                                      nfItemIcms.nig_percmvast,
                                                                      nfItemIcms.nig_percreducaobcst,
                                                                      nfItemIcms.nig_valorbcst,
                                                                      0,
                                                                      nfItemIcms.nig_valoricmsst,
                                                                      icmsOrigemDestino.iod_percicmsreducaobc,
                                                                      0,
                                                                      MotivoDesoneracao.NaoDefinido,
                                                                      nfItemIcms.nig_valoricmsoperacao,
                                                                      icmsOrigemDestino.iod_percdiferimentoicms,
                                                                      0, 0, 0, null, null
                                                                    );
                    NfItemIcmsRepository tributacaoRepository = new NfItemIcmsRepository(new Data.Context.MelbeTroContext());
                    tributacaoRepository.Inserir(tributacao);
                    tributacaoRepository.Commit();

                    // A null ICMS value counts as 0 for costing: nig_valoricms of 18.00 gives
                    // valorIcms 18.00, and null gives 0.
                    valorIcms = tributacao.nig_valoricms ?? 0;

                }
                else
                {
                    NfItemIcmsSimplesRepository nfItemIcmsSimplesRepository = new NfItemIcmsSimplesRepository(new Data.Context.MelbeTroContext());

                    // Recupera origem do select na Nota Fiscal de Saída, com base na empresa origem.
                    NfItemIcmsSimples nfItemIcmsSimples = nfItemIcmsSimplesRepository.Buscar(nfi => nfi.nfi_id == nfiIdSaida);
                    // Same rule lookup as the other branch, but matched on the CSOSN of the
                    // outgoing Simples row.
                    IcmsOrigemDestino icmsOrigemDestino = icmsOrigemDestinoRepository.Buscar(ic => ic.icm_id == nfItem.icm_id
                                                                                                  && (ic.cso_id == nfItemIcmsSimples.nis_csosn));

                    // MVA, ST base reduction, ST base, ST value, ICMS base and ICMS value are
                    // copied from the outgoing row. CSOSN, base reduction and rate come from the
                    // rule, and the ST modality is fixed to MargemValorAgregado.
                    NfItemIcmsSimples icmsSimples = new NfItemIcmsSimples(
                                                                                    nfItem.nfi_id,
                                                                                    (OrigemMercadoria)origem,
                                                                                    icmsOrigemDestino.cso_id,
                                                                                    0,
                                                                                    0,
                                                                                    ModalidadeBaseCalculoST.MargemValorAgregado,
                                                                                    nfItemIcmsSimples.nis_percmvast,
                                                                                    nfItemIcmsSimples.nis_percreducaobcst,
                                                                                    nfItemIcmsSimples.nis_valorbcst,
                                                                                    0,
                                                                                    nfItemIcmsSimples.nis_valoricmsst,
                                                                                    0,
                                                                                    0,
                                                                                    ModalidadeBaseCalculo.ValorOperacao,
                                                                                    nfItemIcmsSimples.nis_valorbcicms,
                                                                                    icmsOrigemDestino.iod_percicmsreducaobc,
                                                                                    icmsOrigemDestino.iod_percicms,
                                                                                    nfItemIcmsSimples.nis_valoricms,
                                                                                    null,
                                                                                    null
                                                                                    );
                    NfItemIcmsSimplesRepository icmsSimplesRepository = new NfItemIcmsSimplesRepository(new Data.Context.MelbeTroContext());
                    icmsSimplesRepository.Inserir(icmsSimples);
                    icmsSimplesRepository.Commit();

                    // As in the other branch, a missing ICMS value becomes 0 before it reaches the
                    // cost calls.
                    valorIcms = icmsSimples.nis_valoricms ?? 0;

                }

                EstoqueAppService estoqueAppService = new EstoqueAppService(null);

                // Quantity and unit price are read again from the dynamic item as non-nullable
                // decimals for the cost calls.
                var qtde = (decimal)itemNotaFiscal.nfi_qtde;
                var valorUnitario = (decimal)itemNotaFiscal.nfi_valorunitario;

                #region Bloco Ultima entrada.
                // Each cost call below gets the same company, quantity, unit price, IPI, ICMS-ST,
                // ICMS, discount, other charges, freight and insurance, with the remaining slots
                // passed as 0 or null.
                estoqueAppService.calcularCustoUltimaCompra(
                                                 local.emp_id,
                                                 qtde,
                                                 valorUnitario,
                                                 valorIpi,
                                                 valorIcmsSt,
                                                 valorIcms,
                                                 0,
                                                 nfi_valorDesconto,
                                                 nfi_valorOutros,
                                                 nfi_valorFrete,
                                                 nfi_valorSeguro,
                                                 0,
                                                 0,
                                                 0,
                                                 0,
                                                 0,
                                                 null);

                // The average cost and the two costs computed next are stored on the stock entry
                // created below.
                decimal custoMedio = estoqueAppService.CalcularCustoMedio(local.emp_id,
                                            qtde,
                                            valorUnitario,
                                            pro_id,
                                            valorIpi,
                                            valorIcmsSt,
                                            valorIcms,
                                            0,
                                            locId,
                                            prg_id,
                                            nfi_valorDesconto,
                                            nfi_valorOutros,
                                            nfi_valorFrete,
                                            nfi_valorSeguro,
                                            0, 0, 0, 0, 0, null);
                #endregion

                #region Bloco Custo sem ICMS.
                // cmvFinal is the cost-without-ICMS figure handed to IncluirRegistroEntrada.
                decimal cmvFinal = estoqueAppService.calcularCustoSemICMS(local.emp_id,
                                                                           qtde,
                                                                           valorUnitario,
                                                                           pro_id,
                                                                           valorIpi,
                                                                           valorIcmsSt,
                                                                           valorIcms,
                                                                           0,
                                                                           locId,
                                                                           prg_id,
                                                                           nfi_valorDesconto,
                                                                           nfi_valorOutros,
                                                                           nfi_valorFrete,
                                                                           nfi_valorSeguro,
                                                                           0, 0, 0, 0, 0, null);
                #endregion

                #region Bloco Custo com ICMS.
                // cmvMedia is the cost-with-ICMS figure handed to IncluirRegistroEntrada.
                decimal cmvMedia = estoqueAppService.calcularCustoComICMS(local.emp_id,
                                                           qtde,
                                                           valorUnitario,
                                                           pro_id,
                                                           valorIpi,
                                                           valorIcmsSt,
                                                           valorIcms,
                                                           0,
                                                           locId,
                                                           prg_id,
                                                           nfi_valorDesconto,
                                                           nfi_valorOutros,
                                                           nfi_valorFrete,
                                                           nfi_valorSeguro,
                                                           0, 0, 0, 0, 0, null);
                #endregion

                // Loaded only for its ntf_numero, which becomes the document number on the stock
                // entry. It is read again for every item even though all items share the same
                // ntf_id.
                NotaFiscal notaFiscal = notaFiscalRepository.BuscarPorId(nfItem.ntf_id);

                #region Efetua a entrada no Estoque

                // Posts the quantity into stock at the transfer's location with an empty access
                // key, passing the unit price and the three computed costs.
                ProdutoEstoque produtoEstoque = estoqueAppService.IncluirRegistroEntrada(locId,
                                                                                         pro_id,
                                                                                         qtde,
                                                                                         null,
                                                                                         null,
                                                                                         notaFiscal.ntf_numero,
                                                                                         "", // Sem chave da nf entrada
                                                                                         valorUnitario,
                                                                                         custoMedio,
                                                                                         cmvFinal,
                                                                                         cmvMedia,
                                                                                         prg_id,
                                                                                         null,
                                                                                         null,
                                                                                         true);

                // The item is reloaded by id and edited so the stock entry's pre_id is saved on
                // it, which ties each incoming item to the stock movement it produced.
                NotaFiscalItem nfItemGravado = notaFiscalItemRepository.BuscarPorId(nfItem.nfi_id);

                nfItemGravado.SetPre_Id(produtoEstoque.pre_id);

                notaFiscalItemRepository.Editar(nfItemGravado);
                notaFiscalItemRepository.Commit();

                #endregion
                #endregion
            }
            // Holds one item per input entry, in input order.
            return listaNotaFiscalItem;
        }
    }
}
