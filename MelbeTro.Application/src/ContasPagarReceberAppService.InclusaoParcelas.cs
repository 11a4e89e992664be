/*
 * Creates a payable or receivable account and its installments from a loosely typed payload, and
 * can settle the first installment at once. The header is saved first so its id can be the parent
 * of each installment, and a 22-character barcode prefix is built from either the fiscal note or
 * that id. Installments are then inserted and saved one by one in list order. When installment
 * number 1 is due today and a current account is given, that installment is marked settled and
 * either a card receipt or a current-account movement is booked. Every repository is built over
 * the same _contexto.
 */
using System;
using System.Collections.Generic;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Data.Repositories;
using MelbeTro.Domain.Enuns;
using FormaPagamento = MelbeTro.Domain.Entities.FormaPagamento;

namespace MelbeTro.Application
{
    public partial class ContasPagarReceberAppService : EntidadeDownloadAppService, IContasPagarReceberAppService
    {
        /// <summary>
        /// The header is returned after it and its installments are saved. parcelas is read by
        /// member name, so each field used below must exist with a castable value; pessoa.pes_id
        /// must be set, otherwise an exception is thrown before anything is written.
        /// </summary>
        public ContaPagarReceber IncluirParcelas(long codigoLocal, dynamic parcelas, long? idPdv = null, long? idNotaFiscal = null)
        {
            // All three repositories, and those created later, share _contexto, so each Salvar
            // call persists through that single context.
            var _repositorioContasPagarReceber = new ContaPagarReceberRepository(_contexto);
            var _repositorioParcela = new ParcelaRepository(_contexto);
            var _repositorio = new LocalRepository(_contexto);
            // The local is only read in the point-of-sale cash branch, where its emp_id selects
            // the fallback payment method.
            var local = _repositorio.BuscarPorId(codigoLocal);
            if (parcelas.pessoa.pes_id == null)
                throw new System.Exception("Cliente não informado/cadastrado para inclusão das parcelas");
            // A declared installment count takes precedence over the list size: with
            // cpr_numeroparcelas 3 and two listed items, the header stores 3 while only two
            // installment rows are created.
            int valor = parcelas.cpr_numeroparcelas != null ? (int)parcelas.cpr_numeroparcelas : parcelas.parcelas.Count;
            
            // The cast (DateTime)cpr_datainclusao requires that field to be present.
            var contRcc = new ContaPagarReceber(codigoLocal, (long?)parcelas.contaGerencial.ctg_id, (long?)parcelas.contaCorrente.ctc_id,
                    (long?)parcelas.ntf_id, (long)parcelas.pessoa.pes_id, Convert.ToString(parcelas.cpr_numerodocumento), valor,
                    (int)parcelas.cpr_pagarreceber, (string)parcelas.cpr_observacao, (int?)parcelas.prc_periodicidade, (int?)parcelas.cpr_intervalodias,
                    (DateTime?)parcelas.cpr_dataprimeiropagamento, (string)parcelas.cpr_descricao, (DateTime)parcelas.cpr_datainclusao, null,
                    (long?)parcelas.nfp_id, null, null, (long?)parcelas.pessoaAutorizadaId);

            // Salvar runs before cpr_id is read, so contPai holds the id assigned on saving, which
            // every installment uses as its parent.
            _repositorioContasPagarReceber.Inserir(contRcc);
            _repositorioContasPagarReceber.Salvar();
            long contPai = contRcc.cpr_id;
            bool BoletoPai = false;
            string BoletoPrefix = "";
            // The prefix is always 22 characters when values fit their padding, since PadLeft
            // never truncates. For an NF-e it is 8 + 2 + 3 + 9 digits; without a note it is 8 +
            // 14, e.g. local 12 and cpr_id 345 give "00000012" followed by "00000000000345".
            if (parcelas.ntf_id != null) {
                var notaFiscalRepos = new NotaFiscalRepository(_contexto);
                var notaFiscal = notaFiscalRepos.BuscarPorId((long)parcelas.ntf_id);
                // A note of any other model leaves BoletoPai false and the prefix empty, so
                // barcodes come only from the payload.
                if (notaFiscal.ntf_modelo == "55") {            
                    BoletoPrefix = codigoLocal.ToString().PadLeft(8, '0') +
                              notaFiscal.ntf_modelo.ToString().PadLeft(2, '0') +
                              notaFiscal.ntf_serie.ToString().PadLeft(3, '0') +
                              notaFiscal.ntf_numero.ToString().PadLeft(9, '0');
                    BoletoPai = true;
                }
            } else {
                BoletoPrefix = codigoLocal.ToString().PadLeft(8, '0') +
                              contRcc.cpr_id.ToString().PadLeft(14, '0');
                BoletoPai = true;
            }

            // With an empty list, the saved header is returned with no installments.
            if (parcelas.parcelas.Count > 0) {
            foreach (var itemParc in parcelas.parcelas)
            {
                // A missing bol_id stays null, and any other value is cast to long.
                long? bolId = itemParc.bol_id == null ? null : (long?)itemParc.bol_id;
                DateTime dataVencimento = itemParc.prc_datavencimento;
                // Outside the generated-barcode case, a missing barcode is stored as an empty
                // string.
                string codigoBarras = itemParc.prc_codigobarras == null ? "" : itemParc.prc_codigobarras;
                if (BoletoPai)
                {
                    // The installment number is appended as three digits, e.g. prefix + "002" for
                    // installment 2; a barcode sent in the payload replaces the generated one.
                    codigoBarras = string.Concat(BoletoPrefix, itemParc.prc_numeroparcela.ToString().PadLeft(3, '0'));
                    if (itemParc.prc_codigobarras != null)
                        codigoBarras = (string)itemParc.prc_codigobarras;
                }

                // New installments are open unless the payload sends a numeric statusParcela.
                var statusPar = StatusParcela.ParcelaAberta;
                if (itemParc.statusParcela != null)
                    statusPar = (StatusParcela)itemParc.statusParcela;

                // The due date is passed, converted with ToLocalTime, for two consecutive
                // arguments. DateTime treats an Unspecified kind as UTC in that conversion.
                var parcela = new Parcela(contPai, bolId, (int)itemParc.prc_numeroparcela,
                 (decimal)itemParc.prc_valor,
                 dataVencimento.ToLocalTime(),
                 dataVencimento.ToLocalTime(),
                 null,
                 codigoBarras,
                 statusPar);
                // Each installment is saved on its own so prc_id is assigned before the reload
                // below and before it is linked to a card receipt.
                _repositorioParcela.Inserir(parcela);
                _repositorioParcela.Salvar();

                // The test is on installment number 1 wherever it appears in the list, not on the
                // first list item.
                if (itemParc.prc_numeroparcela == 1)
                {
                    // This compares the date of the raw payload value with today, not the
                    // converted value held by the installment.
                    DateTime dataPrimeiraParcela = Convert.ToDateTime(itemParc.prc_datavencimento).Date;
                    if (dataPrimeiraParcela == DateTime.Today)
                    {
                        // Without a current account, a first installment due today keeps its
                        // original status and nothing is booked.
                        if (parcelas.contaCorrente.ctc_id != null)
                        {
                            // The row is reloaded by id so the status change is made on the
                            // tracked entity, and it is saved here, so it is persisted even when
                            // no branch below books anything.
                            var prc = _repositorioParcela.BuscarPorId(parcela.prc_id);
                            prc.SetPrc_Status(StatusParcela.Liquidada);
                            _repositorioParcela.Editar(prc);
                            _repositorioParcela.Salvar();

                            // Each id is taken from the nested object first, then from the flat
                            // field; when both are absent it stays null.
                            long? formaPagamentoId = null;
                            long? condicaoPagamentoId = null;
                            if (itemParc.formaPagamento != null)
                                formaPagamentoId = (long?)itemParc.formaPagamento.fpg_id;
                            else if (itemParc.fpg_id != null)
                                formaPagamentoId = (long?)itemParc.fpg_id;

                            if (itemParc.condicaoPagamento != null)
                                condicaoPagamentoId = (long?)itemParc.condicaoPagamento.cpg_id;
                            else if (itemParc.cpg_id != null)
                                condicaoPagamentoId = (long?)itemParc.cpg_id;

                            var _repositorioFormaPagamento = new FormaPagamentoRepository(_contexto);
                            FormaPagamento formaPagamento = null;
                            if (formaPagamentoId.HasValue)
                            {
                                formaPagamento = _repositorioFormaPagamento.BuscarPorId(formaPagamentoId.Value);
                                // Types 3 and 4 take the card path; every other type found by id
                                // books a current-account movement.
                                if (formaPagamento.fpg_tipopagamento == 4 || formaPagamento.fpg_tipopagamento == 3)
                                {
                                    // Caso utilize a forma de pagamento cartao, registra o pagamento gerado.
                                    var _repositorioRecCartao = new RecebimentoCartaoRepository(_contexto);
                                    // If no card data is sent, nothing is booked, yet the
                                    // installment stays settled.
                                    if (parcelas.recebimentoCartao != null)
                                    {
                                        dynamic expando = parcelas.recebimentoCartao;
                                        // This default is kept only when a point-of-sale payload
                                        // omits the forecast key.
                                        DateTime rcc_previsaoRecebimento = DateTime.Now;
                                        long bce_id = 0;
                                        int rcc_parcelaRecebimento = 0;
                                        decimal rcc_valor = 0;
                                        string rcc_nsu = "";
                                        // A point-of-sale payload is read as a key/value object
                                        // where only the forecast key is optional; otherwise it is
                                        // read as a list, and only its first element is used, with
                                        // all five fields required.
                                        if (idPdv.HasValue)
                                        {
                                            if (((IDictionary<string, object>)expando).ContainsKey("rcc_previsaorecebimento"))
                                                rcc_previsaoRecebimento = Convert.ToDateTime(expando["rcc_previsaorecebimento"]);
                                            bce_id = (long)expando["bce_id"];
                                            rcc_parcelaRecebimento = (int)expando["rcc_parcelarecebimento"];
                                            rcc_valor = (decimal)expando["rcc_valor"];
                                            rcc_nsu = (string)expando["rcc_nsu"];
                                        }
                                        else
                                        {
                                            rcc_previsaoRecebimento = Convert.ToDateTime(expando[0].rcc_previsaorecebimento);
                                            bce_id = (long)expando[0].bce_id;
                                            rcc_parcelaRecebimento = (int)expando[0].rcc_parcelarecebimento;
                                            rcc_valor = (decimal)expando[0].rcc_valor;
                                            rcc_nsu = (string)expando[0].rcc_nsu;
                                        }

                                        // The card receipt takes the idNotaFiscal argument, not
                                        // the payload's ntf_id.
                                        var recCard = new RecebimentoCartao(
                                            codigoLocal,
                                            idNotaFiscal,
                                            bce_id,
                                            rcc_parcelaRecebimento,
                                            rcc_valor,
                                            rcc_nsu,
                                            rcc_previsaoRecebimento,
                                            false,
                                            (long?)parcelas.nfp_id,
                                            formaPagamentoId,
                                            condicaoPagamentoId,
                                            null,
                                            null,
                                            false);

                                        _repositorioRecCartao.Inserir(recCard);
                                        _repositorioRecCartao.Salvar();

                                        // Cria as parcelas para o recebimento com cartao
                                        var RepositoryRecParc = new RepositoryBase<RecebimentoCartaoParcela>(_contexto);

                                        // The receipt is linked to this one installment for the
                                        // full installment value.
                                        var rccParc = new RecebimentoCartaoParcela(recCard.rcc_id, parcela.prc_id, parcela.prc_valor, null, null, null, null);
                                        RepositoryRecParc.Inserir(rccParc);
                                        RepositoryRecParc.Salvar();
                                    }
                                }
                                else
                                {
                                    // A due date of today is replaced by the current time; because
                                    // the stored date went through ToLocalTime, its date can
                                    // differ from the one tested above, in which case midnight of
                                    // that date is used.
                                    var dateVencimento = Convert.ToDateTime(parcela.prc_datavencimento).Date;
                                    if (dateVencimento == DateTime.Today)   {
                                        dateVencimento = DateTime.Now;
                                    }

                                    // Cria a movimentação da Conta Corrente de acordo com os parametros passados
                                    var movDep = new MovimentoContaCorrenteRepository(_contexto);

                                    // The movement direction follows the account type: Entrada for
                                    // a receivable, Saida for anything else.
                                    var movCorrente = new MovimentoContaCorrente(
                                        (long)parcelas.contaCorrente.ctc_id,
                                        codigoLocal,
                                        (long?)parcelas.contaGerencial.ctg_id,
                                        null,
                                        (long?)parcelas.pessoa.pes_id,
                                        parcela.prc_id,
                                        dateVencimento.ToLocalTime(),
                                        parcela.prc_valor,
                                        null, null, null,
                                        "",
                                        (int)parcelas.cpr_pagarreceber == (int)PagarReceber.Receber ? TipoMovimentacaoFinanceira.Entrada : TipoMovimentacaoFinanceira.Saida,
                                        false,
                                        (string)parcelas.cpr_numerodocumento,
                                        (long?)parcelas.ntf_id,
                                        null,
                                        (long?)parcelas.nfp_id,
                                        null, null, null,
                                        formaPagamentoId,
                                        condicaoPagamentoId,
                                        null, null, null,
                                        false,
                                        null
                                    );

                                    movDep.Inserir(movCorrente);
                                    movDep.Salvar();
                                }
                            }
                            else if (idPdv.HasValue)
                            {
                                // With no payment method but a point-of-sale id, the method of
                                // type 1 for the local's company is used, and the condition id
                                // still comes from the payload; without either id, nothing is
                                // booked.
                                var formaPagamentoDinheiro = _repositorioFormaPagamento.Buscar(formapgt => formapgt.fpg_tipopagamento == 1 && formapgt.emp_id == local.emp_id);

                                var dateVencimento = Convert.ToDateTime(parcela.prc_datavencimento).Date;
                                if (dateVencimento == DateTime.Today)   {
                                    dateVencimento = DateTime.Now;
                                }

                                var movDep = new MovimentoContaCorrenteRepository(_contexto);

                                var movCorrente = new MovimentoContaCorrente(
                                    (long)parcelas.contaCorrente.ctc_id,
                                    codigoLocal,
                                    (long?)parcelas.contaGerencial.ctg_id,
                                    null,
                                    (long?)parcelas.pessoa.pes_id,
                                    parcela.prc_id,
                                    dateVencimento.ToLocalTime(),
                                    parcela.prc_valor,
                                    null, null, null,
                                    "",
                                    (int)parcelas.cpr_pagarreceber == (int)PagarReceber.Receber ? TipoMovimentacaoFinanceira.Entrada : TipoMovimentacaoFinanceira.Saida,
                                    false,
                                    (string)parcelas.cpr_numerodocumento,
                                    (long?)parcelas.ntf_id,
                                    null,
                                    (long?)parcelas.nfp_id,
                                    null, null, null,
                                    formaPagamentoDinheiro.fpg_id,
                                    condicaoPagamentoId,
                                    null, null, null,
                                    false,
                                    null
                                );

                                movDep.Inserir(movCorrente);
                                movDep.Salvar();
                            }
                        }
                    }
                }
            }
            }
            // The header is returned whether or not any installment was settled or booked.
            return contRcc;
        }

    }
}
