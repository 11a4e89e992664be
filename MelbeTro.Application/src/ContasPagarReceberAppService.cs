/*
 * Records payments and receipts of account installments, and creates payable or receivable
 * accounts with their installments from an invoice's billing data. The settlement method runs
 * everything on one unit-of-work context. It spreads the listed installments across the payment
 * forms in order and writes bank-account movements, cheques or card receipts for each form. It
 * then recomputes each installment's status from the database and commits, rolling back and
 * rethrowing on any exception. The account-creation methods instead work on the context held by
 * the instance, saving the account header before its installments, which are taken in due-date
 * order.
 */
using MelbeTro.Domain.DTO.API;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Context;
using MelbeTro.Data.Repositories;
using MelbeTro.Data.UoW;
using System;
using System.Collections.Generic;
using System.Linq;
using MelbeTro.Domain.DTO;
using MovimentoContaCorrente = MelbeTro.Domain.Entities.MovimentoContaCorrente;
using NotaFiscal = MelbeTro.Domain.Entities.NotaFiscal;

namespace MelbeTro.Application
{
    public partial class ContasPagarReceberAppService : EntidadeDownloadAppService, IContasPagarReceberAppService
    {

        /// <summary>
        /// Context used only by the account-creation methods, since settlement opens its own unit
        /// of work. When the constructor gets no context it creates a new one, so those methods
        /// then save on a context separate from any caller's.
        /// </summary>
        private MelbeTroContext _contexto;
        private ParcelaAppService _parcela = new ParcelaAppService();

        public ContasPagarReceberAppService(MelbeTroContext contexto = null)
        {
            _contexto = contexto ?? new MelbeTroContext();
        }
        /// <summary>
        /// Settles the installments in dadosPgtoRec against its payment forms. Each form takes the
        /// still-open installments in list order while its running sum is below the form's value.
        /// The check comes before adding, so the last one taken can overshoot: a form of 150 with
        /// installments of 100 and 100 takes both (0&lt;150, then 100&lt;150) and sums 200, leaving
        /// none for the next form. The caller's DTOs are changed in place.
        /// </summary>
        public void PagamentoRecebimentoParcela(int codigoEmpresa, long codigoLocal, PagamentoRecebimentoParcela dadosPgtoRec)
        {


            using (var unitOfWork = new UnitOfWork())
            {

                try
                {
                    // Every helper shares unitOfWork.contexto, so each insert and status change
                    // belongs to the single Commit or Rollback below.
                    ContaCorrenteAppService contaCorrenteAppService = new ContaCorrenteAppService(unitOfWork.contexto);
                    ParcelaRepository parcelaRepository = new ParcelaRepository(unitOfWork.contexto);
                    ContaPagarReceberRepository contaPagarReceberRepository = new ContaPagarReceberRepository(unitOfWork.contexto);
                    FormaPagamentoRepository formaPagamentoRepository = new FormaPagamentoRepository(unitOfWork.contexto);
                    MovimentoContaCorrenteRepository contaCorrenteRepository = new MovimentoContaCorrenteRepository(unitOfWork.contexto);
                    ParcelaAppService parcelaAppService = new ParcelaAppService(unitOfWork.contexto);
                    RecebimentoCartaoAppService recebimentoCartaoAppService = new RecebimentoCartaoAppService(unitOfWork.contexto);


                    // Card installments of a payment form are collected in this list, which is
                    // started anew for each payment form.
                    List<ParcelasQuitadas> parcelasCCad = new List<ParcelasQuitadas>();
                    string observaPagRec = "Pagamento ";
                    // Movement type 1 with "Pagamento " for payables, 2 with "Recebimento " for
                    // receivables; the number is cast to TipoMovimentacaoFinanceira when the
                    // movement is built.
                    int tipoMovF = 1;
                    if (dadosPgtoRec.cpr_pagarreceber == PagarReceber.Receber)
                    {
                        tipoMovF = 2;
                        observaPagRec = "Recebimento ";
                    }

                    foreach (FormasPgto item in dadosPgtoRec.formasPgto)
                    {
                        var formaPgto = formaPagamentoRepository.BuscarPorId(item.fpg_id);
                        // Reset so card installments taken by a previous form are not sent again
                        // with this one.
                        parcelasCCad = new List<ParcelasQuitadas>();

                        decimal somaValorPgRec = 0;
                        // Where is evaluated again for each form, so installments marked Liquidada
                        // by an earlier form drop out here.
                        foreach (ParcelasQuitadas pq in dadosPgtoRec.parcelasQuitadas.Where(p => p.prc_status != (int)StatusParcela.Liquidada))
                        {

                            string txtTipoII = "";

                            var valorDesconto = pq.valorDesconto;
                            var valorJuros = pq.valorJuros;


                            // Nets interest and discount out of the amount: paid 105 with interest
                            // 5 and discount 0 becomes 100. This net value feeds the movement, the
                            // running sum and the card list, while interest and discount travel as
                            // separate values.
                            pq.valorPagoRecebido = pq.valorPagoRecebido - valorJuros + valorDesconto;

                            var valorPagoR = pq.valorPagoRecebido;


                            // An installment is taken only while this form still has value left;
                            // otherwise the netting is undone and the loop stops, leaving this and
                            // later installments for the next forms.
                            if (somaValorPgRec < item.valorFormaPgto)
                            {

                                var parcela = parcelaRepository.BuscarPorId(pq.prc_id);
                                var contaC = contaPagarReceberRepository.BuscarPorId(parcela.cpr_id);

                                // Only the DTO status changes here, which excludes the installment
                                // from later forms; the database status is set in the final pass.
                                pq.prc_status = (int)StatusParcela.Liquidada;

                                somaValorPgRec = somaValorPgRec + valorPagoR;

                                // Builds the description label, e.g. document 123 installment 2
                                // paid by Pix gives "(Pix) Parcela Nº:123/2". Transferencia has no
                                // case and falls to the label without a type.
                                switch (formaPgto.fpg_tipopagamento)
                                {
                                    case (int)Domain.Enuns.FormaPagamento.Dinheiro:
                                        txtTipoII = "(Dinheiro) Parcela Nº:" + contaC.cpr_numerodocumento + "/" + parcela.prc_numeroparcela.ToString();
                                        break;
                                    case (int)Domain.Enuns.FormaPagamento.Cheque:
                                        txtTipoII = "(Cheque) Parcela Nº:" + contaC.cpr_numerodocumento + "/" + parcela.prc_numeroparcela.ToString();
                                        break;
                                    case (int)Domain.Enuns.FormaPagamento.CartaoCredito:
                                        txtTipoII = "(Cartão Crédito) Parcela Nº:" + contaC.cpr_numerodocumento + "/" + parcela.prc_numeroparcela.ToString();
                                        break;
                                    case (int)Domain.Enuns.FormaPagamento.CartaoDebito:
                                        txtTipoII = "(Cartão Débito) Parcela Nº:" + contaC.cpr_numerodocumento + "/" + parcela.prc_numeroparcela.ToString();
                                        break;
                                    case (int)Domain.Enuns.FormaPagamento.Deposito:
                                        txtTipoII = "(Depósito) Parcela Nº:" + contaC.cpr_numerodocumento + "/" + parcela.prc_numeroparcela.ToString();
                                        break;
                                    case (int)Domain.Enuns.FormaPagamento.Pix:
                                        txtTipoII = "(Pix) Parcela Nº:" + contaC.cpr_numerodocumento + "/" + parcela.prc_numeroparcela.ToString();
                                        break;
                                    default:
                                        txtTipoII = "Parcela Nº:" + contaC.cpr_numerodocumento + "/" + parcela.prc_numeroparcela.ToString();
                                        break;
                                }

                                // Cash, transfer, Pix and cheque post one movement per installment
                                // to the form's bank account. Card forms only collect the
                                // installment for the receipt call after the loop. Other types
                                // post nothing, but the installment is still counted and marked.
                                if (formaPgto.fpg_tipopagamento == (int)Domain.Enuns.FormaPagamento.Dinheiro ||
                                  formaPgto.fpg_tipopagamento == (int)Domain.Enuns.FormaPagamento.Transferencia ||
                                  formaPgto.fpg_tipopagamento == (int)Domain.Enuns.FormaPagamento.Pix ||
                                  formaPgto.fpg_tipopagamento == (int)Domain.Enuns.FormaPagamento.Cheque)
                                {

                                    // Called with the form's account and the payment date before
                                    // the movement for this installment is inserted.
                                    contaCorrenteAppService.removerSaldoContaCorrente((long)item.ctc_id, dadosPgtoRec.dataPagamentoRecebimento);

                                    // Carries the net value with interest and discount as separate
                                    // arguments, the account's document number and invoice ids,
                                    // the prefixed description, the movement type, and the form's
                                    // fpg_id and cpg_id.
                                    var contaCorrenteMovimento = new MovimentoContaCorrente(
                                        item.ctc_id,
                                        codigoLocal,
                                        dadosPgtoRec.ctg_id,
                                        null,
                                        dadosPgtoRec.pes_id,
                                        pq.prc_id,
                                        dadosPgtoRec.dataPagamentoRecebimento,
                                        valorPagoR,
                                        valorJuros, null, valorDesconto,
                                        observaPagRec + txtTipoII,
                                        (TipoMovimentacaoFinanceira)tipoMovF, false,
                                        contaC.cpr_numerodocumento, contaC.ntf_id,
                                        null, contaC.nfp_id, null, null, null,
                                        item.fpg_id, item.cpg_id, null, null, null, false, null);

                                    contaCorrenteRepository.Inserir(contaCorrenteMovimento);
                                    // Saved per installment, but nothing is final until the Commit
                                    // at the end.
                                    contaCorrenteRepository.Salvar();

                                }
                                else if (
                                         formaPgto.fpg_tipopagamento == (int)Domain.Enuns.FormaPagamento.CartaoCredito ||
                                         formaPgto.fpg_tipopagamento == (int)Domain.Enuns.FormaPagamento.CartaoDebito)
                                {

                                    pq.valorPagoRecebido = valorPagoR;

                                    parcelasCCad.Add(pq);
                                }

                            }
                            else
                            {
                                // Adds back the interest and subtracts the discount netted above,
                                // so an installment this form did not take keeps the amount the
                                // caller sent for the next form.
                                pq.valorPagoRecebido = pq.valorPagoRecebido + valorJuros - valorDesconto;
                                break;
                            }


                        }


                        // Cheques attached to a cheque form are registered once per form, after
                        // its installments; a null list is skipped.
                        if (formaPgto.fpg_tipopagamento == (int)Domain.Enuns.FormaPagamento.Cheque)
                        {
                            if (item.cheques != null)
                            {
                                ChequeAppService chequeAppService = new ChequeAppService(unitOfWork.contexto);
                                foreach (var chq in item.cheques)
                                {
                                    chequeAppService.IncluirCheque(codigoLocal, chq);
                                }

                            }
                        }


                        // Card forms hand all installments collected for this form to the card
                        // receipt in a single call.
                        if (formaPgto.fpg_tipopagamento == (int)Domain.Enuns.FormaPagamento.CartaoCredito ||
                           formaPgto.fpg_tipopagamento == (int)Domain.Enuns.FormaPagamento.CartaoDebito)
                        {

                            recebimentoCartaoAppService.RecebimentoParcelasCartao(codigoLocal, item, parcelasCCad);

                        }
                    }

                    // Runs for every listed installment, including ones already Liquidada on entry
                    // and ones no form took. The remaining balance comes from the database
                    // function's paid total: exactly 0 marks the installment Liquidada, and any
                    // other value, negative included, marks it PagamentoParcial.
                    foreach (var item in dadosPgtoRec.parcelasQuitadas)
                    {
                        var parcela = parcelaRepository.BuscarPorId(item.prc_id);

                        // Calcular totais pagos na parcela para verificar se está quitadda
                        RepositoryBase<ValorTotalDTO> valorTotalEst = new RepositoryBase<ValorTotalDTO>(unitOfWork.contexto);
                        var textTotal = "select (Parcela.prc_valor-F_ValorPagoParcela(" + parcela.prc_id.ToString() + ")) as ValorTotal from parcela where prc_id =" + parcela.prc_id.ToString();
                        // First throws if the query returns no row for this prc_id.
                        var valorTotal = valorTotalEst.ComandoSql(textTotal).First().ValorTotal;

                        if (valorTotal == 0)
                        {
                            parcelaAppService.EditarStatusParcela(parcela.prc_id, StatusParcela.Liquidada);
                        }
                        else
                        {
                            parcelaAppService.EditarStatusParcela(parcela.prc_id, StatusParcela.PagamentoParcial);
                        }

                    }

                    // Commit runs only after every form and status update has succeeded.
                    unitOfWork.Commit();

                }
                catch (Exception ex)
                {
                    // Any failure undoes all work of this call before the exception propagates to
                    // the caller.
                    unitOfWork.Rollback();

                    throw ex;
                }
            }
        }


        /// <summary>
        /// Creates a payable from the entry invoice's billing DTO, passing 0 as the eighth
        /// constructor argument where IncluirContaReceber passes 1. The installment count is the
        /// number of parcelas; with an empty list the header is saved with count 0 and no
        /// installments.
        /// </summary>
        public ContaPagarReceber IncluirContaPagar(NotaFiscal notaFiscal, NotaFiscalEntradaXML.FaturamentoNotaEntradaDTO dadosContaPagar, long notaFiscalFormaPagamentoId, long? contaGerencialId)
        {
            ContaPagarReceberRepository contaPagarReceberRepository = new ContaPagarReceberRepository(_contexto);
            ParcelaRepository parcelaRepository = new ParcelaRepository(_contexto);

            var contaPagarReceber = new ContaPagarReceber(
                notaFiscal.loc_id,
                contaGerencialId,
                null,
                notaFiscal.ntf_id,
                (long)notaFiscal.pes_id,
                Convert.ToString(notaFiscal.ntf_numero),
                dadosContaPagar.parcelas.Count(),
                0,
                "Compra a Prazo Nota Fiscal Nº" + Convert.ToString(notaFiscal.ntf_numero),
                null, null, null,
                "",
                DateTime.Now.ToLocalTime(),
                null, notaFiscalFormaPagamentoId,
                null, null, null);


            contaPagarReceberRepository.Inserir(contaPagarReceber);
            // Saved before the loop so that its cpr_id can be read for each installment.
            contaPagarReceberRepository.Salvar();

            // Installments are inserted in due-date order but keep their incoming
            // prc_numeroparcela. Both date arguments get the due date in local time, and each
            // installment starts as ParcelaAberta. The text argument that the receivable builder
            // fills with nossoNumeroParcela is empty here.
            foreach (var item in dadosContaPagar.parcelas.OrderBy(c => c.prc_datavencimento))
            {
                Parcela parcelaContaPagar = new Parcela(contaPagarReceber.cpr_id, null, item.prc_numeroparcela, item.prc_valor, item.prc_datavencimento.ToLocalTime(), item.prc_datavencimento.ToLocalTime(), null, "", StatusParcela.ParcelaAberta);



                parcelaRepository.Inserir(parcelaContaPagar);
                parcelaRepository.Salvar();

            }
            return contaPagarReceber;

        }

        /// <summary>
        /// Builds the same payable from invoice billing data, but also passes pea_id. Installments
        /// are numbered 1, 2, 3 by due-date order, ignoring any incoming numbers, so the earliest
        /// due date always becomes installment 1.
        /// </summary>
        public ContaPagarReceber IncluirContaPagar(NotaFiscal notaFiscal, NotaFiscalFaturamento notaFiscalFaturamento, long NotaFiscalFormaPagamentoId, long? contaGerencialId)
        {
            ContaPagarReceberRepository contaPagarReceberRepository = new ContaPagarReceberRepository(_contexto);
            NotaFiscalFormaPgtoRepository notaFiscalFormaPgtoRepository = new NotaFiscalFormaPgtoRepository(_contexto);
            ParcelaRepository parcelaRepository = new ParcelaRepository(_contexto);

            var notaFiscalFormaPgto = notaFiscalFormaPgtoRepository.BuscarPorId(NotaFiscalFormaPagamentoId);

            var codigoParcela = notaFiscalFaturamento.parcelas.Count();

            var contaPagarReceber = new ContaPagarReceber(
                notaFiscal.loc_id,
                contaGerencialId,
                null,
                notaFiscal.ntf_id,
                (long)notaFiscal.pes_id,
                Convert.ToString(notaFiscal.ntf_numero),
                codigoParcela,
                0,
                "Compra a Prazo Nota Fiscal Nº" + Convert.ToString(notaFiscal.ntf_numero),
                null, null, null,
                "",
                DateTime.Now.ToLocalTime(),
                null, NotaFiscalFormaPagamentoId,
                null, null, notaFiscalFaturamento.pea_id);

            contaPagarReceberRepository.Inserir(contaPagarReceber);
            contaPagarReceberRepository.Salvar();

            int iParcela = 1;
            foreach (var item in notaFiscalFaturamento.parcelas.OrderBy(c => c.prc_datavencimento))
            {

                Parcela parcela = new Parcela(contaPagarReceber.cpr_id, null, iParcela, item.prc_valor, item.prc_datavencimento.ToLocalTime(), item.prc_datavencimento.ToLocalTime(), null, "", StatusParcela.ParcelaAberta);

                parcelaRepository.Inserir(parcela);
                parcelaRepository.Salvar();

                iParcela++;
            }

            return contaPagarReceber;
        }




        /// <summary>
        /// Creates the receivable. Null or empty parcelas are rejected before anything is saved, so
        /// no header is left without installments.
        /// </summary>
        public ContaPagarReceber IncluirContaReceber(NotaFiscal notaFiscal, NotaFiscalFaturamento notaFiscalFaturamento, long NotaFiscalFormaPagamentoId, long? contaGerencialId)
        {
            ContaPagarReceberRepository contaPagarReceberRepository = new ContaPagarReceberRepository(_contexto);
            NotaFiscalFormaPgtoRepository notaFiscalFormaPgtoRepository = new NotaFiscalFormaPgtoRepository(_contexto);
            ParcelaRepository parcelaRepository = new ParcelaRepository(_contexto);

            var notaFiscalFormaPgto = notaFiscalFormaPgtoRepository.BuscarPorId(NotaFiscalFormaPagamentoId);


            if (notaFiscalFaturamento.parcelas == null || notaFiscalFaturamento.parcelas.Count == 0)
            {
                throw new Exception("Condição de pagamento não possui parcelas cadastradas, favor cadastrar as parcelas no cadastro da condição de pagamento!");
            }

            var quantidadeParcelaPagamento = notaFiscalFaturamento.parcelas.Count();

            var contaReceber = new ContaPagarReceber(
                notaFiscal.loc_id,
                contaGerencialId,
                null,
                notaFiscal.ntf_id,
                (long)notaFiscal.pes_id,
                Convert.ToString(notaFiscal.ntf_numero),
                quantidadeParcelaPagamento,
                1,
                "Venda a Prazo Nota Fiscal Nº" + Convert.ToString(notaFiscal.ntf_numero),
                null, null, null,
                "",
                DateTime.Now.ToLocalTime(),
                null, NotaFiscalFormaPagamentoId,
                null, null, notaFiscalFaturamento.pea_id);

            contaPagarReceberRepository.Inserir(contaReceber);
            // Saved first because the non-fiscal branch below builds its reference from cpr_id.
            contaPagarReceberRepository.Salvar();

            var nossoNumero = "";
            // The reference base is 22 digits in either branch. For a fiscal document it is
            // loc_id(8)+modelo(2)+serie(3)+numero(9), so local 5, model 55, series 1, number 1234
            // give 00000005 55 001 000001234; otherwise it is loc_id(8)+cpr_id(14). PadLeft only
            // pads, so a longer value lengthens the string.
            if (notaFiscal.ntf_docfiscal) // nota fiscal
            {
                nossoNumero = notaFiscal.loc_id.ToString().PadLeft(8, '0') + notaFiscal.ntf_modelo.ToString().PadLeft(2, '0') + notaFiscal.ntf_serie.ToString().PadLeft(3, '0') + notaFiscal.ntf_numero.ToString().PadLeft(9, '0');
            }
            else
            {
                // Venda
                nossoNumero = notaFiscal.loc_id.ToString().PadLeft(8, '0') + contaReceber.cpr_id.ToString().PadLeft(14, '0');
            }


            int iParcela = 1;
            foreach (var item in notaFiscalFaturamento.parcelas.OrderBy(c => c.prc_datavencimento))
            {

                // Appends a three-digit suffix from the due-date position, so installment 2 of the
                // example ends in 002 for 25 characters in all.
                var nossoNumeroParcela = nossoNumero + iParcela.ToString().PadLeft(3, '0');

                Parcela parcela = new Parcela(contaReceber.cpr_id, null, iParcela, item.prc_valor, item.prc_datavencimento.ToLocalTime(), item.prc_datavencimento.ToLocalTime(), null, nossoNumeroParcela, StatusParcela.ParcelaAberta);

                parcelaRepository.Inserir(parcela);
                parcelaRepository.Salvar();

                iParcela++;

            }

            return contaReceber;
        }


    }


}
