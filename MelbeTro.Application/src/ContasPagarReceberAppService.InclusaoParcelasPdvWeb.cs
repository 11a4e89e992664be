/*
 * Creates a payable or receivable account from a dynamic PDV payload, then inserts one installment
 * for each entry in its parcelas list, building a barcode string when a boleto is to be generated.
 * When installment number 1 falls due today and a checking account is given, that installment is
 * marked as paid. Depending on the payment type, the code then records either a card receipt with
 * a link row or a checking account entry movement. Every insert is committed immediately, so rows
 * written earlier stay stored if a later step throws. All repositories share one context except
 * the card installment link, which uses a fresh one.
 */
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Web;
using FormaPagamento = MelbeTro.Domain.Entities.FormaPagamento;

namespace MelbeTro.Application
{
    public partial class ContasPagarReceberAppService : EntidadeDownloadAppService, IContasPagarReceberAppService
    {
        /// <summary>
        /// Reads everything from the dynamic parcelas payload. idPdv only chooses how
        /// recebimentoCartao is read, and idNotaFiscal is only stored on the card receipt. Returns
        /// the account created here.
        /// </summary>
        public ContaPagarReceber IncluirParcelasPdvWeb(long codigoLocal, dynamic parcelas, long? idPdv = null, long? idNotaFiscal = null)
        {
            // This single context is shared by the account, installment, invoice, payment form,
            // card receipt and movement repositories below.
            MelbeTroContext context = new MelbeTroContext();
            ContaPagarReceberRepository contasRepository = new ContaPagarReceberRepository(context);
            ParcelaRepository parcelaRepository = new ParcelaRepository(context);
            //criar cadastro na conta pagar / receber oriundas do pdv
            //incluir parcelas da conta na parcela
            int numeroParcelas = parcelas.cpr_numeroparcelas != null ? (int)parcelas.cpr_numeroparcelas : parcelas.parcelas.Count;
            // numeroParcelas uses cpr_numeroparcelas when present, otherwise the count of the
            // list, so a payload with three items and no count gives 3. The non-nullable casts
            // (pes_id, cpr_pagarreceber, cpr_datainclusao) throw at runtime when those values are
            // null, and contaGerencial, contaCorrente and pessoa must be present objects.
            ContaPagarReceber cpr = new ContaPagarReceber(codigoLocal, (long?)parcelas.contaGerencial.ctg_id, (long?)parcelas.contaCorrente.ctc_id, (long?)parcelas.ntf_id, (long)parcelas.pessoa.pes_id, Convert.ToString(parcelas.cpr_numerodocumento), numeroParcelas, (int)parcelas.cpr_pagarreceber,
                (string)parcelas.cpr_observacao, (int?)parcelas.prc_periodicidade, (int?)parcelas.cpr_intervalodias, (DateTime?)parcelas.cpr_dataprimeiropagamento, (string)parcelas.cpr_descricao, (DateTime)parcelas.cpr_datainclusao, null, null, null, (long?)parcelas.pessoaAutorizadaId);
            contasRepository.Inserir(cpr);
            // cpr.cpr_id is read only after this commit; it is used as the installments' foreign
            // key and in the barcode prefix.
            contasRepository.Commit();

            long idContaPagarReceber = cpr.cpr_id;
            bool gerarBoleto = false;
            string identificador = "";
            // Picks the barcode prefix and whether boletos are generated. Without an invoice, one
            // is always generated. With a model 55 invoice, the invoice fields are used. With any
            // other model, one is generated only when gerarCodigoBarras is true.
            if (parcelas.ntf_id != null)
            {
                NotaFiscalRepository notaRepository = new NotaFiscalRepository(context);
                // The returned invoice is dereferenced without a null check, so an unknown ntf_id
                // throws here.
                NotaFiscal notaFiscal = notaRepository.BuscarPorId((long)parcelas.ntf_id);
                if (notaFiscal.ntf_modelo == "55")
                {
                    // Codigo local 7, model 55, series 1 and number 1234 give "00000007" + "55" +
                    // "001" + "000001234", a 22-character prefix; PadLeft never truncates, so
                    // longer values lengthen it.
                    identificador = codigoLocal.ToString().PadLeft(8, '0') + notaFiscal.ntf_modelo.ToString().PadLeft(2, '0') + notaFiscal.ntf_serie.ToString().PadLeft(3, '0') + notaFiscal.ntf_numero.ToString().PadLeft(9, '0');
                    gerarBoleto = true;
                }
                else
                {
                    if (parcelas.gerarCodigoBarras == true)
                    {
                        identificador = codigoLocal.ToString().PadLeft(8, '0') + cpr.cpr_id.ToString().PadLeft(14, '0');
                        gerarBoleto = true;
                    }
                }
            }
            else
            {
                // Codigo local 12 and cpr_id 345 give "00000012" + "00000000000345", also 22
                // characters.
                identificador = codigoLocal.ToString().PadLeft(8, '0') + cpr.cpr_id.ToString().PadLeft(14, '0');
                gerarBoleto = true;
            }

            // Each installment is inserted and committed on its own, so its prc_id exists before
            // the card or movement rows reference it.
            if (parcelas.parcelas.Count > 0)
            {
                foreach (var item in parcelas.parcelas)
                {
                    long? idBoleto = null;
                    // A supplied bol_id becomes the installment's idBcc; otherwise that stays
                    // null.
                    if (item.bol_id != null)
                    {
                        idBoleto = (long?)item.bol_id;
                    }
                    DateTime dataVencimento = item.prc_datavencimento;
                    string codigoBarras = "";
                    // A barcode sent in the payload always wins. A generated one is used only when
                    // boletos are on and none was sent, and an empty string is used otherwise.
                    if (item.prc_codigobarras != null)
                    {
                        codigoBarras = item.prc_codigobarras;
                    }
                    if (gerarBoleto)
                    {
                        // Appends the installment number padded to three digits, so installment 2
                        // on the 22-character prefix "00000012" + "00000000000345" gives a
                        // 25-character code ending in "002".
                        codigoBarras = string.Concat(identificador, item.prc_numeroparcela.ToString().PadLeft(3, '0'));
                        if (item.prc_codigobarras != null)
                        {
                            codigoBarras = (string)item.prc_codigobarras;
                        }
                    }
                    // Without statusParcela the installment gets the enum's zero value.
                    StatusParcela statusParcela = default(StatusParcela);
                    if (item.statusParcela != null)
                    {
                        statusParcela = (StatusParcela)item.statusParcela;
                    }
                    long idCpr = idContaPagarReceber;
                    long? idBcc = idBoleto;
                    int parcelaNumero = (int)item.prc_numeroparcela;
                    decimal valor = (decimal)item.prc_valor;
                    // The same due date fills both date arguments; ToLocalTime treats a DateTime
                    // of Unspecified kind as UTC before converting it.
                    Parcela parcela = new Parcela(idCpr, idBcc, parcelaNumero, valor, dataVencimento.ToLocalTime(), dataVencimento.ToLocalTime(), null, codigoBarras, statusParcela);
                    parcelaRepository.Inserir(parcela);
                    parcelaRepository.Commit();
                    if (item.prc_numeroparcela == 1)//Verificar se é a primeira parcela para alimentar as informações respectivas no movimento conta corrente caso a primeira parcela possua vencimento igual a data de hoje
                    {
                        // The today check uses the payload date's calendar part, not the value
                        // converted with ToLocalTime above.
                        DateTime dataPrimeiroVencimento = Convert.ToDateTime(item.prc_datavencimento).Date;
                        if (dataPrimeiroVencimento == DateTime.Today)
                        {
                            // Without a checking account id, a first installment due today is left
                            // with its original status and nothing else is written.
                            if (parcelas.contaCorrente.ctc_id != null)
                            {
                                //Consultar o status da primeira parcela
                                Parcela parcelaSql = parcelaRepository.BuscarPorId(parcela.prc_id);
                                // The paid status is committed here, so it is stored even when no
                                // card or bank movement is inserted below.
                                parcelaSql.SetPrc_Status(StatusParcela.Liquidada);
                                // The installment is reloaded by prc_id before the status change
                                // so the edit applies to the stored row.
                                parcelaRepository.Editar(parcelaSql);
                                parcelaRepository.Commit();
                                // Each id comes from the nested object when it exists, otherwise
                                // from the flat field on the item; with neither, it stays null.
                                long? idFormaPagamento = null;
                                long? idCondicaoPagamento = null;
                                if (item.formaPagamento != null)
                                {
                                    idFormaPagamento = (long?)item.formaPagamento.fpg_id;
                                }
                                else
                                {
                                    if (item.fpg_id != null)
                                    {
                                        idFormaPagamento = (long?)item.fpg_id;
                                    }
                                }
                                if (item.condicaoPagamento != null)
                                {
                                    idCondicaoPagamento = (long?)item.condicaoPagamento.cpg_id;
                                }
                                else
                                {
                                    if (item.cpg_id != null)
                                    {
                                        idCondicaoPagamento = (long?)item.cpg_id;
                                    }
                                }
                                FormaPagamentoRepository formaPagamentoRepository = new FormaPagamentoRepository(context);
                                FormaPagamento formaPagamento = null;
                                // Without a payment form id, no card receipt or movement is
                                // written for this installment.
                                if (idFormaPagamento != null)
                                {
                                    formaPagamento = formaPagamentoRepository.BuscarPorId((long)idFormaPagamento);
                                    // Payment types 4 and 3 are logged as a card receipt; every
                                    // other type becomes a bank account credit below. If
                                    // recebimentoCartao is absent, a card payment writes no
                                    // receipt.
                                    if (formaPagamento.fpg_tipopagamento == 4 || formaPagamento.fpg_tipopagamento == 3)//Credito ou debito
                                    {
                                        RecebimentoCartaoRepository recebimentoCartaoRepository = new RecebimentoCartaoRepository(context);
                                        //Insere informações cartão na tabela de recebimento 
                                        if (parcelas.recebimentoCartao != null)
                                        {//Verifica se existe as informações do cartão
                                            var rcc = parcelas.recebimentoCartao;
                                            DateTime dataRecebimento = DateTime.Now;
                                            long idBandeiraCartaoMax = 0;
                                            int quantidadeParcela = 0;
                                            decimal valorTotal = 0;
                                            string NSU = "";
                                            // With idPdv set, recebimentoCartao is read as a keyed
                                            // object; otherwise it is read as a list and only its
                                            // first element is used.
                                            if (idPdv != null)
                                            {
                                                dataRecebimento = Convert.ToDateTime(rcc["rcc_previsaorecebimento"]);
                                                idBandeiraCartaoMax = (long)rcc["bce_id"];
                                                quantidadeParcela = (int)rcc["rcc_parcelarecebimento"];
                                                valorTotal = (decimal)rcc["rcc_valor"];
                                                NSU = (string)rcc["rcc_nsu"];
                                            }
                                            else
                                            {
                                                dataRecebimento = Convert.ToDateTime(rcc[0].rcc_previsaorecebimento);
                                                idBandeiraCartaoMax = (long)rcc[0].bce_id;
                                                quantidadeParcela = (int)rcc[0].rcc_parcelarecebimento;
                                                valorTotal = (decimal)rcc[0].rcc_valor;
                                                NSU = (string)rcc[0].rcc_nsu;
                                            }
                                            // The idNotaFiscal parameter is stored here rather
                                            // than the payload's ntf_id, and the receipt keeps the
                                            // payment form and condition ids found above.
                                            RecebimentoCartao recebimentoCartao = new RecebimentoCartao(codigoLocal, idNotaFiscal, idBandeiraCartaoMax, quantidadeParcela, valorTotal, NSU, dataRecebimento, false, null, idFormaPagamento, idCondicaoPagamento, null, null, false);
                                            recebimentoCartaoRepository.Inserir(recebimentoCartao);
                                            recebimentoCartaoRepository.Commit();


                                            //Inserir a parcela da conta à receber na tabela parcela recebimento cartao
                                            RepositoryBase<RecebimentoCartaoParcela> repository = new RepositoryBase<RecebimentoCartaoParcela>(new MelbeTroContext());
                                            // Links the committed receipt's rcc_id to this
                                            // installment with the installment's full value. Its
                                            // repository uses a fresh context, so this commit is
                                            // separate from the shared one.
                                            RecebimentoCartaoParcela parcelaRecebimentoCartao = new RecebimentoCartaoParcela(recebimentoCartao.rcc_id, parcela.prc_id, parcela.prc_valor, null, null, null, null);
                                            repository.Inserir(parcelaRecebimentoCartao);
                                            repository.Commit();
                                        }
                                    }
                                    else
                                    {//Inserir as informações na tabela de movimentação do banco
                                        // The outer check already required the due date to be
                                        // today, so this normally replaces midnight with the
                                        // current time of day.
                                        DateTime dataMovimentacao = Convert.ToDateTime(item.prc_datavencimento).Date;
                                        if (dataMovimentacao == DateTime.Today)
                                        {
                                            dataMovimentacao = DateTime.Now;//data atual
                                        }
                                        
                                        MovimentoContaCorrenteRepository movitmentoContaCorrenteRepository = new MovimentoContaCorrenteRepository(context);
                                        // Records an entry movement for the installment's value on
                                        // the payload's checking account, carrying the person,
                                        // management account, document number, invoice and payment
                                        // ids.
                                        MovimentoContaCorrente movimentoContaCorrente = new MovimentoContaCorrente((long)parcelas.contaCorrente.ctc_id, codigoLocal, (long?)parcelas.contaGerencial.ctg_id, null, (long?)parcelas.pessoa.pes_id, parcela.prc_id, dataMovimentacao.ToLocalTime(), parcela.prc_valor, null, null, null, "", TipoMovimentacaoFinanceira.Entrada, false, (string)parcelas.cpr_numerodocumento, (long?)parcelas.ntf_id, null, null, null, null, null, idFormaPagamento, idCondicaoPagamento, null, null, null, false, null);
                                        movitmentoContaCorrenteRepository.Inserir(movimentoContaCorrente);
                                        movitmentoContaCorrenteRepository.Commit();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Returns the account committed at the start; its installments and any receipts or
            // movements are already stored by this point.
            return cpr;
        }
    }
}
