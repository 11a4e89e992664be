/*
 * Turns the PDV's dynamic return payload into a saved return invoice, with every repository and
 * app service sharing the one UnitOfWork context. First it reads the local NFe configuration and,
 * when a series is sent, moves that series on. It then inserts the header and one reference per
 * returned invoice, and collects the stored items of those invoices. Each returned item then
 * enters stock and becomes an invoice line linked to its original item, with ICMS or Simples, PIS
 * and COFINS rows scaled to the returned quantity. The net value summed along the way feeds the
 * optional customer credit, and one Commit or Rollback settles it all.
 */
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelbeTro.Application
{
    public partial class NotaFiscalDevolucaoAppService : INotaFiscalDevolucaoAppService
    {
        /// <summary>
        /// Passes the call on unchanged to IncluirDevolucao; the payload stays dynamic, so every
        /// member access on it is bound at runtime.
        /// </summary>
        public NotaFiscal IncluirDevolucaoNew(int codigoEmpresa, long codigoLocal, dynamic notaFiscal)
        {
            return IncluirDevolucao(codigoEmpresa, codigoLocal, notaFiscal);
        }

        /// <summary>
        /// Saves the return invoice that the PDV sends (route NotaFiscalDevolucao/IncluirDevolucao): the invoice with
        /// its items and taxes, the reference to each returned invoice with its items linked to the originals, the
        /// returned goods back into stock and, when dadosModal.antecipacao is set, the customer's credit. Everything
        /// is saved in one transaction; the invoice is left to be transmitted.
        /// </summary>
        public NotaFiscal IncluirDevolucao(int codigoEmpresa, long codigoLocal, dynamic notaFiscal)
        {
            // All repositories below are built on unitOfWork.contexto, so their Salvar calls work
            // on the same context that the final Commit or Rollback settles.
            using (UnitOfWork unitOfWork = new UnitOfWork())
            {
                try
                {
                    var notaFiscalRepository = new NotaFiscalRepository(unitOfWork.contexto);
                    var notaFiscalItemRepository = new NotaFiscalItemRepository(unitOfWork.contexto);
                    var nfeCteReferenciadaRepository = new NfeCteReferenciadaRepository(unitOfWork.contexto);
                    var nfeCteReferenciadaItemRepository = new NfeCteReferenciadaItemRepository(unitOfWork.contexto);
                    var estoqueAppService = new EstoqueAppService(unitOfWork.contexto);
                    var correlacaoCFOPAppService = new CorrelacaoCFOPAppService(unitOfWork.contexto);

                    // The invoice's environment and emission type are read from this per-local
                    // record; without it the method throws before writing anything.
                    LocalConfigNFe localConfig = new LocalConfigNFeRepository(unitOfWork.contexto).Buscar(cn => cn.loc_id == codigoLocal);
                    if (localConfig == null)
                        throw new Exception("Sem Configurações Definidas para emissão de NFe para este Local.");

                    // A fiscal return takes the number the PDV computed from the series and moves the series on; a
                    // non-fiscal one (no series) keeps the DAV number and key that the PDV generated.
                    bool docFiscal = (bool)notaFiscal.ntf_docfiscal;
                    // This one number is used as the invoice number, as the document number of
                    // every stock entry and in the credit's description.
                    long numeroNota = (long)notaFiscal.ntf_numero;
                    // serieId stays null when the payload has no serieFiscal; then the defaults
                    // below ("00" and 0) go into the invoice.
                    long? serieId = notaFiscal.serieFiscal == null ? null : (long?)notaFiscal.serieFiscal.ser_id;
                    SerieFiscal serie = null;
                    string modelo = "00";
                    int numeroSerie = 0;
                    if (serieId != null)
                    {
                        var serieFiscalRepository = new SerieFiscalRepository(unitOfWork.contexto);
                        serie = serieFiscalRepository.BuscarPorId(serieId.Value);
                        modelo = serie.mdf_id;
                        numeroSerie = serie.ser_numero;
                        // Records the PDV's number as the last one issued on this series, and
                        // saves it before the invoice is built.
                        serie.SetSer_UltimoNumEmitido(numeroNota);
                        serieFiscalRepository.Editar(serie);
                        serieFiscalRepository.Salvar();
                    }

                    // dadosDestinatario.pes_id holds the person object itself, not a key; the key
                    // is read from its own pes_id when the invoice is built.
                    dynamic destinatario = notaFiscal.dadosDestinatario.pes_id;
                    dynamic endereco = notaFiscal.dadosDestinatario.endereco;
                    string ufDestinatario = (string)endereco.uf;
                    // The CNPJ wins, and the CPF is used only when pej_cnpj is null.
                    string documento = (string)destinatario.pej_cnpj ?? (string)destinatario.pef_cpf;
                    string inscricaoEstadual = (string)destinatario.pej_inscricaoestadual;
                    CEP cep = new CEP((string)endereco.cep);
                    Cep cepCidade = new CepRepository(unitOfWork.contexto).Buscar(c => c.cep_cep.CodigoCep == cep.CodigoCep);
                    // codigoIbge falls back to 0 when the CEP is not found or when the city has no
                    // IBGE code.
                    int codigoIbge = cepCidade == null ? 0 : new CidadeRepository(unitOfWork.contexto).BuscarPorId(cepCidade.cid_id).cid_ibge ?? 0;

                    // Materialized because the list is walked twice: once for the
                    // additional-information text and once to create the references.
                    List<dynamic> referenciadas = ((IEnumerable<dynamic>)notaFiscal.dadosReferenciada).ToList();
                    // Each returned invoice adds its number, its emission date as dd/MM/yyyy and
                    // its access key, and the entries are joined with ", ".
                    string informacao = "Devolução referente à(s) nota(s) fiscal(is): "
                        + string.Join(", ", referenciadas.Select(r => "Nº " + (string)r.ntf_numero + " de " + ((DateTime)r.ntf_dataemissao).ToString("dd/MM/yyyy") + ", chave de acesso " + (string)r.ntf_chavenfe));

                    // The destination is interstate when the recipient's UF differs from the
                    // contributor's est_sigla. The recipient's state registration carries the UF
                    // only when a registration is present; otherwise both parts are empty strings.
                    NotaFiscal devolucao = new NotaFiscal(codigoLocal,
                        (long?)destinatario.pes_id,
                        (long?)notaFiscal.vendedor.ven_id,
                        null,
                        serieId,
                        (TipoAmbiente)localConfig.lcn_ambienteemissao,
                        0,
                        (DateTime)notaFiscal.ntf_dataemissao,
                        DateTime.Now,
                        DateTime.Now,
                        (TipoNFe)(int)notaFiscal.ntf_tipooperacao,
                        numeroNota,
                        (string)notaFiscal.ntf_chavenfe,
                        ufDestinatario != (string)notaFiscal.dadosContribuinte.est_sigla ? IdentificadorDestino.OperacaoInterestadual : IdentificadorDestino.OperacaoInterna,
                        (TipoEmissao)localConfig.lcn_tipoemissao,
                        documento,
                        null,
                        (string)destinatario.pes_nome,
                        (string)endereco.enderecoDistinatario,
                        (string)endereco.numero,
                        (string)endereco.complemento,
                        (string)endereco.bairro,
                        codigoIbge,
                        (string)endereco.cidade,
                        ufDestinatario,
                        cep,
                        1058,
                        "BRASIL",
                        (string)notaFiscal.dadosDestinatario.telefone.psc_numero,
                        new InscricaoEstadual(inscricaoEstadual ?? "", string.IsNullOrEmpty(inscricaoEstadual) ? "" : ufDestinatario),
                        null,
                        null,
                        new Email((string)notaFiscal.dadosDestinatario.email.pem_email),
                        (ModalidadeFrete)(int)notaFiscal.ntf_modalidadefrete,
                        (string)notaFiscal.ntf_infadicionalfisco,
                        informacao,
                        numeroSerie,
                        modelo,
                        FinalidadeNfe.DevolucaoMercadoria,
                        (string)notaFiscal.ntf_protocolo,
                        TipoNota.Devolucao,
                        null,
                        (long?)notaFiscal.pop_id,
                        null,
                        null,
                        false,
                        docFiscal);
                    // Inserted and saved before anything else, because the references, items, tax
                    // rows and credit below all take devolucao.ntf_id.
                    devolucao.SetPdv_id((long?)notaFiscal.pdv_id);
                    notaFiscalRepository.Inserir(devolucao);
                    notaFiscalRepository.Salvar();

                    // One reference per returned invoice; its items are those of the invoice kept in the Gestor, found
                    // by the item number the PDV sends back.
                    List<NfeCteReferenciada> referencias = new List<NfeCteReferenciada>();
                    List<NotaFiscalItem> itensOrigem = new List<NotaFiscalItem>();
                    foreach (dynamic referenciada in referenciadas)
                    {
                        string chave = (string)referenciada.ntf_chavenfe;
                        // The model read from the access key picks the reference type: 3 when it
                        // is "65", otherwise 1.
                        var referencia = new NfeCteReferenciada(chave, devolucao.ntf_id, DFeHelper.RetornaModeloChaveAcessoDFe(chave) == "65" ? 3 : 1);
                        // ntf_id_origem stays null when the PDV sends no id. That invoice then
                        // adds no items to itensOrigem, so none of its returned items get an item
                        // link.
                        referencia.ntf_id_origem = (long?)referenciada.ntf_id;
                        nfeCteReferenciadaRepository.Inserir(referencia);
                        nfeCteReferenciadaRepository.Salvar();
                        referencias.Add(referencia);

                        if (referencia.ntf_id_origem != null)
                            itensOrigem.AddRange(notaFiscalItemRepository.Consultar(i => i.ntf_id == referencia.ntf_id_origem).ToList());
                    }

                    // This selects which ICMS row each item gets: a regular ICMS row in the normal
                    // regime, a Simples row otherwise.
                    bool regimeNormal = (int)notaFiscal.dadosContribuinte.emp_regimetributario == (int)RegimeTributarioFiscal.RegimeNormal;
                    decimal valorDevolvido = 0;
                    int numeroItem = 0;
                    foreach (dynamic item in notaFiscal.itensPdv)
                    {
                        numeroItem++;
                        // qtdeRestante is the quantity being returned now, and it drives the stock
                        // entry, the line quantity and both factors.
                        decimal quantidade = (decimal)item.qtdeRestante;
                        decimal quantidadeVendida = (decimal?)item.nfi_qtde ?? 0;
                        decimal quantidadeOriginal = (decimal?)item.qtdeOriginal ?? 0;
                        // Charges are prorated over the quantity the PDV offered for return, taxes over the quantity
                        // sold: 4 units with a discount of 10.00 and 3 returned give 7.50.
                        decimal fatorValores = quantidadeOriginal > 0 ? quantidade / quantidadeOriginal : 1m;
                        // When the sold or original quantity is missing or zero, the factor is 1
                        // and the values are copied whole. With 4 sold and 1 returned, an ICMS
                        // value of 20.00 becomes 5.00.
                        decimal fatorImpostos = quantidadeVendida > 0 ? quantidade / quantidadeVendida : 1m;
                        decimal valorUnitario = (decimal)item.nfi_valorunitario;
                        decimal desconto = ((decimal?)item.nfi_valordesconto ?? 0) * fatorValores;
                        decimal outros = ((decimal?)item.nfi_valoroutros ?? 0) * fatorValores;
                        decimal frete = ((decimal?)item.nfi_valorfrete ?? 0) * fatorValores;
                        decimal seguro = ((decimal?)item.nfi_valorseguro ?? 0) * fatorValores;
                        // This is the net line value, used only for the credit. For example, unit
                        // 25.00 × 3 − discount 7.50 gives 67.50.
                        valorDevolvido += valorUnitario * quantidade - desconto + outros + frete + seguro;

                        long produtoId = (long)item.pro_id;
                        // A grade id that is null or not positive becomes null, so the stock entry
                        // and the line are for the product without a grade.
                        long? gradeId = (long?)item.prg_id > 0 ? (long?)item.prg_id : null;
                        // The product's current costs for this local and grade are passed into the
                        // stock entry. The entry may come back null, and then the line has no
                        // pre_id.
                        var custos = estoqueAppService.BuscaCustosProduto(produtoId, codigoLocal, gradeId);
                        ProdutoEstoque entrada = estoqueAppService.IncluirRegistroEntrada(codigoLocal, produtoId, quantidade, null, null, numeroNota,
                            serie?.ser_serie, custos.pre_custoultimacompra, custos.pre_valorcustomedio, custos.pre_custosemicms, custos.pre_custocomicms, gradeId);

                        // The sale's CFOP turns into its return counterpart.
                        CFOP cfop = new CFOP(correlacaoCFOPAppService.CorrelacaoCFOP((int)TipoNFe.tnSaida, (int)TipoNotaCorrelacaoCFOP.Devolucao, (string)item.nfi_cfop, codigoLocal));

                        // No IBPT values, no values outside the invoice and no packaging on a return item.
                        NotaFiscalItem notaFiscalItem = new NotaFiscalItem(devolucao.ntf_id, produtoId, gradeId, (long?)item.icm_id > 0 ? (long?)item.icm_id : null,
                            (long?)item.pis_id > 0 ? (long?)item.pis_id : null, entrada?.pre_id, (string)item.cet_codigo, numeroItem,
                            (string)item.nfi_ean, new NCM((string)item.nfi_ncm), (string)item.nfi_extipi, cfop, (string)item.nfi_unidademedida,
                            quantidade, valorUnitario, frete, seguro, desconto, outros, (bool)item.nfi_compoevalornota,
                            (string)item.nfi_numeropedidocompra, (int?)item.nfi_itempedidocompra > 0 ? (int?)item.nfi_itempedidocompra : null,
                            (string)item.nfi_fci, (string)item.nfi_informacaoadicional, null, null, null, null, null, null, null, 0m, 0m, "");
                        notaFiscalItemRepository.Inserir(notaFiscalItem);
                        notaFiscalItemRepository.Salvar();

                        // The match uses the item number across the items of all referenced
                        // invoices, and FirstOrDefault takes the first hit. If two referenced
                        // invoices share an item number, the earlier invoice's item is used.
                        int numeroItemOrigem = (int)item.nfi_numeroitem;
                        NotaFiscalItem itemOrigem = itensOrigem.FirstOrDefault(i => i.nfi_numeroitem == numeroItemOrigem);
                        if (itemOrigem != null)
                        {
                            // First cannot miss here, because itensOrigem holds only items of
                            // invoices that some reference names as its origin.
                            nfeCteReferenciadaItemRepository.Inserir(new NfeCteReferenciadaItem(referencias.First(r => r.ntf_id_origem == itemOrigem.ntf_id).dfr_id,
                                devolucao.ntf_id, notaFiscalItem.nfi_id, itemOrigem.nfi_id));
                            nfeCteReferenciadaItemRepository.Salvar();
                        }

                        // The PDV lists no ICMS base modality; without one the base is the operation value.
                        if (regimeNormal && !string.IsNullOrEmpty((string)item.nig_cst))
                        {
                            var itemIcmsRepository = new NfItemIcmsRepository(unitOfWork.contexto);
                            // The base and value are scaled by fatorImpostos, and null values stay
                            // null. The rate and the base-reduction percentage are copied
                            // unscaled.
                            itemIcmsRepository.Inserir(new NfItemIcms(notaFiscalItem.nfi_id, (OrigemMercadoria)((int?)item.nig_origemmercadoria ?? 0), (string)item.nig_cst,
                                (ModalidadeBaseCalculo?)(int?)item.nig_modalidadebc ?? ModalidadeBaseCalculo.ValorOperacao, (decimal?)item.nig_valorbc * fatorImpostos, (decimal?)item.nig_percicms,
                                (decimal?)item.nig_valoricms * fatorImpostos, null, null, null, null, null, null, (decimal?)item.nig_percreducaobc,
                                null, null, null, null, null, null, null, null, null));
                            itemIcmsRepository.Salvar();
                        }
                        else if (!regimeNormal && !string.IsNullOrEmpty((string)item.nis_csosn))
                        {
                            var itemIcmsSimplesRepository = new NfItemIcmsSimplesRepository(unitOfWork.contexto);
                            // Only the Simples credit value is scaled; the credit rate stays as
                            // sold.
                            itemIcmsSimplesRepository.Inserir(new NfItemIcmsSimples(notaFiscalItem.nfi_id, (OrigemMercadoria)((int?)item.nis_origemmercadoria ?? 0), (string)item.nis_csosn,
                                (decimal?)item.nis_perccreditosn, (decimal?)item.nis_valorcreditoicmssn * fatorImpostos, null, null, null, null, null, null, null, null,
                                ModalidadeBaseCalculo.ValorOperacao, null, null, null, null, null, null));
                            itemIcmsSimplesRepository.Salvar();
                        }

                        // PIS and COFINS take the return CST of the sale's CST.
                        string cstPis = retornaCstPisCofins((string)item.nps_cstpis);
                        // An empty return CST skips the PIS row; the same holds for COFINS below.
                        if (!string.IsNullOrEmpty(cstPis))
                        {
                            var itemPisRepository = new NfItemPisRepository(unitOfWork.contexto);
                            // The base and value are scaled by the returned share of the sold
                            // quantity, and the rate is kept.
                            itemPisRepository.Inserir(new NfItemPis(notaFiscalItem.nfi_id, cstPis, (decimal?)item.nps_valorbcpis * fatorImpostos,
                                (decimal?)item.nps_percpis, (decimal?)item.nps_valorpis * fatorImpostos, null, null));
                            itemPisRepository.Salvar();
                        }

                        string cstCofins = retornaCstPisCofins((string)item.nco_cstcofins);
                        if (!string.IsNullOrEmpty(cstCofins))
                        {
                            var itemCofinsRepository = new NfItemCofinsRepository(unitOfWork.contexto);
                            // These are scaled the same way as PIS: base and value by
                            // fatorImpostos, rate unchanged.
                            itemCofinsRepository.Inserir(new NfItemCofins(notaFiscalItem.nfi_id, cstCofins, (decimal?)item.nco_valorbccofins * fatorImpostos,
                                (decimal?)item.nco_perccofins, (decimal?)item.nco_valorcofins * fatorImpostos, null, null));
                            itemCofinsRepository.Salvar();
                        }
                    }

                    // With antecipacao the refund becomes the customer's credit here, and the PDV downloads it.
                    if (notaFiscal.dadosModal != null && (bool)notaFiscal.dadosModal.antecipacao)
                    {
                        var antecipacaoRepository = new AntecipacaoClienteFornecedorRepository(unitOfWork.contexto);
                        // The credit amount is the sum of the net line values, and it is tied to
                        // the new invoice and its recipient.
                        antecipacaoRepository.Inserir(new AntecipacaoClienteFornecedor(codigoEmpresa, codigoLocal, devolucao.pes_id, 2, DateTime.Now, null,
                            devolucao.ntf_id, false, null, valorDevolvido, null, null, null, null,
                            "Crédito referente à devolução da nota fiscal Nº " + numeroNota));
                        antecipacaoRepository.Salvar();
                    }

                    // Commit runs only after every step above has succeeded.
                    unitOfWork.Commit();
                    return devolucao;
                }
                catch (Exception)
                {
                    // Any failure, including a missing local config or series, undoes the
                    // context's work. The bare throw keeps the original exception and stack.
                    unitOfWork.Rollback();
                    throw;
                }
            }
        }
    }
}
