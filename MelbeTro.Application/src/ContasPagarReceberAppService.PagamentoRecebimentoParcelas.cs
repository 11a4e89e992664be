/*
 * Settles a batch of installments for one location from a dynamic payload, using one unit of work
 * whose context backs every repository used for writing. The public wrapper hands off to
 * PagamentoRecebimentoParcelas. That method walks the installments in order, spends the paid
 * amount until it runs out, and records a checking-account movement per installment for the
 * payment types that move the account. It then records card receipts split across card
 * installments, or cheques linked to the last movement, and commits the unit of work. Afterwards
 * it marks each processed installment as settled or partially paid from the balance the database
 * reports, and on any exception it rolls back and rethrows.
 */
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.Enuns;
using MelbeTro.Domain.Interfaces.Application;
using System;
using System.Data.Entity.Infrastructure;
using System.Linq;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Data.SqlClient;
using System.Net.NetworkInformation;
using System.Runtime.Remoting.Messaging;
using Newtonsoft.Json;
using MelbeTro.Helpers;
using Newtonsoft.Json.Linq;
using MelbeTro.Domain.DTO;

namespace MelbeTro.Application
{
    public partial class ContasPagarReceberAppService : EntidadeDownloadAppService, IContasPagarReceberAppService
    {
        #region Pagamentos e Recebimentos

        /// <summary>
        /// Entry point for the interface: it passes the location and payload straight to
        /// PagamentoRecebimentoParcelas and returns its result unchanged.
        /// </summary>
        public bool EfetuarPagamentoRecebimento(long codigoLocal, dynamic parcelas) => PagamentoRecebimentoParcelas(codigoLocal, parcelas);

        /// <summary>
        /// Cálculo e atualiza parcelas que foram pagas/recebidas
        /// </summary>
        /// <param name="codigoLocal">Código do local</param>
        /// <param name="dadosParcelas">Dados do processamento, parcelas, correções, etc</param>
        /// <returns>Confirmação do processamento</returns>
        public bool PagamentoRecebimentoParcelas(long codigoLocal, dynamic dadosParcelas)
        {
            // A new unit of work is made on every call, so nothing pending from other calls is
            // saved or rolled back with this one.
            var unitOfWork = new MelbeTro.Data.UoW.UnitOfWork();
            try
            {
                // Every repository here shares one context, so each Commit also saves whatever the
                // other repositories have pending on that context. The context is the unit of
                // work's, so the movements, card receipts and cheques are committed together
                // before the statuses are updated, and a failure partway through rolls them back.
                MelbeTro.Data.Context.MelbeTroContext contextoGeral = unitOfWork.contexto;
                ContaCorrenteAppService _appcc = new ContaCorrenteAppService(contextoGeral);
                var _iContasPagarReceber = new Data.Repositories.ContaPagarReceberRepository(contextoGeral);
                var _iMovimentoContaCorrente = new Data.Repositories.MovimentoContaCorrenteRepository(contextoGeral);
                var _iRecebimentoCartao = new Data.Repositories.RecebimentoCartaoRepository(contextoGeral);
                var _iRecebimentoCartaoParcela = new Data.Repositories.RecebimentoCartaoParcelaRepository(contextoGeral);
                var _iParcela = new Data.Repositories.ParcelaRepository(contextoGeral);
                // Sets the total cap: the installment loop stops once the amounts credited so far
                // reach this value.
                decimal valorRestantePagarReceber = (decimal)dadosParcelas.valorPago; // valor pago/recebido; limita o lançamento das parcelas

                if (dadosParcelas.valorAReceber != null)
                {
                    // recebimento
                    decimal? saldoReceber = (decimal?)dadosParcelas.valorAReceber - (decimal)dadosParcelas.valorPago;
                }

                if (dadosParcelas.valorAPagar != null)
                {
                    // pagamento
                    decimal? saldoPagar = (decimal?)dadosParcelas.valorAPagar - (decimal)dadosParcelas.valorPago;
                }

                // Ends up reflecting only the last installment processed: 1 if it was a payable, 0
                // if it was a receivable or if no installment was processed. It is checked after
                // the loop.
                int houveSaidaDeDinheiroVistaAVista = 0;
                // Keeps the id of the latest movement inserted. Each cheque recorded later points
                // to it, and it stays null if no movement was created.
                long? codigoMovimentacaoVistaAVista = null; // código do movimento gerado, vinculado aos cheques recebidos

                DateTime dataPagamentoRecebimento = DateTime.Now;
                dataPagamentoRecebimento = dadosParcelas.dataPagamentoRecebimento;

                // Counts the card receipt entries in the payload. It is filled only on the card
                // path and is the divisor for the per-receipt split.
                int totalParcelas = 0;
                // Only installments reached before the cap are added here. The card split and the
                // final status update use this list, not the full payload.
                var parcelasProcessadas = new System.Collections.Generic.List<dynamic>();
                // Running sum of principal plus interest credited per installment, net of
                // discount. It is compared against the cap before each installment.
                decimal valorRecebido = 0;
                foreach (var recParcelas in dadosParcelas.parcelas)
                {
                    decimal valorDesconto = 0;
                    decimal valorJurosCorrigido = 0;

                    // todo o valor pago/recebido já foi distribuído nas parcelas anteriores
                    if (valorRestantePagarReceber <= valorRecebido)
                    {
                        break;
                    }
                    parcelasProcessadas.Add(recParcelas);

                    string documentoMovimentacao = "Recebimento Parcela Nº: ";
                    // Builds the movement text from the document number and installment number,
                    // for example "Recebimento Parcela Nº: 123/2". The same wording is used for
                    // payables.
                    documentoMovimentacao += recParcelas.cpr_numerodocumento + "/" + recParcelas.prc_numeroparcela;
                    // Loads the account header and the installment by id. The header decides
                    // direction and supplies the person, document number and invoice id for the
                    // movement.
                    ContaPagarReceber _datasPagarReceber = _iContasPagarReceber.BuscarPorId((long)recParcelas.cpr_id);
                    Parcela _datasParcela = _iParcela.BuscarPorId((long)recParcelas.prc_id);
                    int tipoMovimentacao = 0;

                    // Only the value 1 counts as a payable, giving movement type 2. Every other
                    // value is treated as a receivable, giving movement type 1.
                    if (_datasPagarReceber.cpr_pagarreceber == 1)
                    {
                        tipoMovimentacao = 2; // despesa
                        houveSaidaDeDinheiroVistaAVista = 1;
                    }
                    else
                    {
                        tipoMovimentacao = 1; //receita
                        houveSaidaDeDinheiroVistaAVista = 0;
                    }

                    // The amount moved starts as the paid value. A positive discount is added back
                    // so the movement shows the gross amount with the discount as a separate
                    // field; a zero or negative discount counts as 0.
                    decimal valorParcela = recParcelas.valorPago;
                    if ((decimal)recParcelas.valorDesconto > 0)
                    {
                        valorDesconto = (decimal)recParcelas.valorDesconto;
                        valorParcela += (decimal)recParcelas.valorDesconto;
                    }
                    else
                    {
                        valorDesconto = 0;
                    }

                    // aplicação de juros: divide o valor a receber proporcionalmente entre principal e juros
                    if (recParcelas.valorJuros > 0)
                    {
                        // Splits valorAReceber in proportion to the outstanding principal and the
                        // interest. Example: original 100, already paid 20, interest 20 gives a
                        // total due of 100, shares of 0.8 and 0.2, and for valorAReceber 50 a
                        // principal of 40 plus discount and interest of 10. In this branch the
                        // earlier valorPago-based amount is replaced.
                        decimal valorTotalDevido = recParcelas.valorJuros + recParcelas.valorOriginal - recParcelas.valorQuitado;
                        decimal proporcaoPrincipal = (recParcelas.valorOriginal - recParcelas.valorQuitado) / valorTotalDevido;
                        decimal proporcaoJuros = recParcelas.valorJuros / valorTotalDevido;
                        valorParcela = ValorHelper.Arredondar((decimal)recParcelas.valorAReceber * proporcaoPrincipal, 2) + valorDesconto;
                        valorJurosCorrigido = ValorHelper.Arredondar((decimal)recParcelas.valorAReceber * proporcaoJuros, 2);
                    }

                    // The discount was added into valorParcela and is taken out here, so without
                    // interest the installment adds exactly its valorPago. With interest it adds
                    // the rounded share of valorAReceber.
                    valorRecebido += valorParcela + valorJurosCorrigido - valorDesconto;

                    MovimentoContaCorrente movRecebimento;
                    // With a payment form, a movement is created only for the type codes listed
                    // below. With no payment form, a movement is always created for the
                    // installment.
                    if (dadosParcelas.formaPagamento != null)
                    {
                        // movimenta a conta corrente apenas nas formas de pagamento compensadas imediatamente
                        if ((int)dadosParcelas.formaPagamento.fpg_tipopagamento == 1
                            || (int)dadosParcelas.formaPagamento.fpg_tipopagamento == 2
                            || (int)dadosParcelas.formaPagamento.fpg_tipopagamento == 20
                            || (int)dadosParcelas.formaPagamento.fpg_tipopagamento == 17
                            || (int)dadosParcelas.formaPagamento.fpg_tipopagamento == 16
                            || (int)dadosParcelas.formaPagamento.fpg_tipopagamento == 18)
                        {
                            // Called with the account and payment date before each movement is
                            // inserted. It is called again after the loop when the last
                            // installment was a receivable.
                            _appcc.removerSaldoContaCorrente((long)dadosParcelas.ctc_id, dataPagamentoRecebimento);

                            movRecebimento = new MovimentoContaCorrente((long)dadosParcelas.ctc_id, codigoLocal, (long?)dadosParcelas.ctg_id, (int?)null,
                                _datasPagarReceber.pes_id, _datasParcela.prc_id, dataPagamentoRecebimento, valorParcela, (decimal?)valorJurosCorrigido, (decimal?)null,
                                (decimal?)valorDesconto, documentoMovimentacao, (TipoMovimentacaoFinanceira)tipoMovimentacao, false,
                                _datasPagarReceber.cpr_numerodocumento, _datasPagarReceber.ntf_id, (long?)null, (long?)null, (bool?)null,
                                (long?)null, (long?)null, (long?)dadosParcelas.fpg_id, (long?)dadosParcelas.cpg_id, (long?)null, (long?)null, (long?)null, false, (long?)null);

                            _iMovimentoContaCorrente.Inserir(movRecebimento);
                            // The movement id is read only after this Commit. Because the context
                            // is shared, the Commit also saves anything else pending on it.
                            _iMovimentoContaCorrente.Commit();
                            codigoMovimentacaoVistaAVista = movRecebimento.mcc_id;
                        }
                    }
                    else
                    {
                        // Same movement as the branch above. It is built when the payload carries
                        // no payment form, so no type filter applies.
                        movRecebimento = new MovimentoContaCorrente((long)dadosParcelas.ctc_id, codigoLocal, (long?)dadosParcelas.ctg_id, (int?)null,
                            _datasPagarReceber.pes_id, _datasParcela.prc_id, dataPagamentoRecebimento, valorParcela, (decimal?)valorJurosCorrigido, (decimal?)null,
                            (decimal?)valorDesconto, documentoMovimentacao, (TipoMovimentacaoFinanceira)tipoMovimentacao, false,
                            _datasPagarReceber.cpr_numerodocumento, _datasPagarReceber.ntf_id, (long?)null, (long?)null, (bool?)null,
                            (long?)null, (long?)null, (long?)dadosParcelas.fpg_id, (long?)dadosParcelas.cpg_id, (long?)null, (long?)null, (long?)null, false, (long?)null);

                        _iMovimentoContaCorrente.Inserir(movRecebimento);
                        _iMovimentoContaCorrente.Commit();
                        codigoMovimentacaoVistaAVista = movRecebimento.mcc_id;
                    }
                }

                if (dadosParcelas.formaPagamento != null)
                {
                    // verifica se é recebimento no cartão, caso seja cria/insert nas tabelas recebimentoCartao, recebimentoCartaoParcela
                    if ((int)dadosParcelas.formaPagamento.fpg_tipopagamento == 3 || (int)dadosParcelas.formaPagamento.fpg_tipopagamento == 4)
                    {
                        // A first pass only counts the card receipts. With none, the loop below
                        // never runs and no division by zero happens.
                        foreach (var pars in dadosParcelas.recebimentoCartao)
                        {
                            totalParcelas += 1;
                        }

                        // separação e recebimento das parcelas parceladas e cartoes
                        int numeroRecebimentoCartao = 1;
                        foreach (var recCartao in dadosParcelas.recebimentoCartao)
                        {
                            RecebimentoCartao _recebimentoCartao = new RecebimentoCartao(codigoLocal, (long?)null, (int)recCartao.bce_id, (int)recCartao.rcc_parcelarecebimento,
                                (decimal)recCartao.rcc_valor, (string)recCartao.rcc_nsu, (DateTime)recCartao.rcc_previsaorecebimento, false, (long?)null,
                                (long?)dadosParcelas.fpg_id, (long?)dadosParcelas.cpg_id, (DateTime?)null, (long?)null, false);

                            // Each card receipt is inserted and committed before its installment
                            // rows so that rcc_id can be used as their key.
                            _iRecebimentoCartao.Inserir(_recebimentoCartao);
                            _iRecebimentoCartao.Commit();

                            // Every processed installment is split across every card receipt. Each
                            // share is the installment's raw valorPago minus its interest, divided
                            // by the number of receipts and rounded to 2 places; the interest is
                            // split the same way.
                            foreach (var pf in parcelasProcessadas)
                            {
                                decimal valorJuros = pf.valorJuros;
                                decimal _TotalValorPagar = pf.valorPago - valorJuros;

                                decimal _ValorPagarPorParcela = ValorHelper.Arredondar(_TotalValorPagar / totalParcelas, 2);
                                decimal _ValorJurosPorParcela = ValorHelper.Arredondar(valorJuros / totalParcelas, 2);

                                decimal rcp_valor = _ValorPagarPorParcela;
                                decimal rcp_valorjuros = _ValorJurosPorParcela;

                                // Only the last card receipt absorbs the rounding remainder.
                                // Example: 100 over 3 receipts gives 33.33 each, and the last gets
                                // 100 − 99.99 = 0.01 more, so 33.34.
                                if (numeroRecebimentoCartao == totalParcelas)
                                {
                                    decimal truncadorValorPagar = _ValorPagarPorParcela * totalParcelas;
                                    // verifica se algum valor restou da divisão das parcelas para igualar ao valor pago na última parcela
                                    if (truncadorValorPagar != _TotalValorPagar)
                                    {
                                        decimal diferencaValor = ValorHelper.Arredondar(_TotalValorPagar - truncadorValorPagar, 2);
                                        rcp_valor += diferencaValor;
                                    }

                                    decimal truncadorValorJuros = _ValorJurosPorParcela * totalParcelas;
                                    // verifica se algum valor restou da divisão das parcelas para igualar ao valor de juros pago na última parcela
                                    if (truncadorValorJuros != valorJuros)
                                    {
                                        decimal diferencaJuros = ValorHelper.Arredondar(valorJuros - truncadorValorJuros, 2);
                                        rcp_valorjuros += diferencaJuros;
                                    }
                                }

                                RecebimentoCartaoParcela _recebimentoCartaoParcela = new RecebimentoCartaoParcela(_recebimentoCartao.rcc_id, (long)pf.prc_id,
                                    rcp_valor, (decimal?)rcp_valorjuros, (decimal?)0, (decimal?)0, (long?)null);

                                _iRecebimentoCartaoParcela.Inserir(_recebimentoCartaoParcela);
                                _iRecebimentoCartaoParcela.Commit();
                            }

                            // Receipts are numbered from 1 in payload order, so the last one
                            // matches totalParcelas.
                            numeroRecebimentoCartao += 1;
                        }
                    }

                    // verifica se é recebimento tipo cheque, caso seja cria/insert nas tabelas cheque
                    if (dadosParcelas.formaPagamento != null && (int)dadosParcelas.formaPagamento.fpg_tipopagamento == 2)
                    {
                        // Built on contextoGeral, so cheques are saved in the same unit of work.
                        ChequeAppService _appCheque = new ChequeAppService(contextoGeral);
                        // Each cheque entry is read by key name. A missing key whose value is cast
                        // to a non-nullable type such as DateTime, decimal or long throws, and
                        // that rolls back the unit of work.
                        foreach (var recCheque in dadosParcelas.cheques)
                        {
                            string banId = (string)recCheque["ban_id"];
                            string chqAgencia = (string)recCheque["chq_agencia"];
                            string chqNumero = (string)recCheque["chq_numero"];
                            DateTime chqDataEmissao = (DateTime)recCheque["chq_dataemissao"];
                            decimal chqValor = (decimal)recCheque["chq_valor"];
                            string chqCodigoCompensacao = (string)recCheque["chq_codigocompensacao"];
                            string chqC1 = (string)recCheque["chq_c1"];
                            string chqC2 = (string)recCheque["chq_c2"];
                            string chqC3 = (string)recCheque["chq_c3"];
                            string chqSerie = (string)recCheque["chq_serie"];
                            string chqContaCorrente = (string)recCheque["chq_contacorrente"];
                            long pesId = (long)recCheque["pes_id"];
                            string chqNomeEmissor = (string)recCheque["chq_nomeemissor"];
                            string chqCPFCNPJEmissor = (string)recCheque["chq_cpfcnpjemissor"];
                            string chqTelefoneUsuario = (string)recCheque["chq_telefoneemissor"];
                            int? chqClienteDesde = (int?)recCheque["chq_emissorclientedesde"];
                            string chqNfe = (string)recCheque["chq_observacao"];
                            DateTime chqBomPara = (DateTime)recCheque["chq_bompara"];
                            string chqCmc7 = (string)recCheque["chq_cmc7"];
                            long? mccId = codigoMovimentacaoVistaAVista;
                            // New cheques always start as not processed and point to the last
                            // movement id, or to null when no movement was made.
                            StatusCheque staCheCod = StatusCheque.NaoProcessado;
                            string chqRgIE = (string)recCheque["chq_rgieemissor"];
                            Cheque _cheque = new Cheque(codigoLocal, banId, mccId, pesId, chqAgencia, chqNumero, chqDataEmissao, (DateTime?)chqBomPara, chqValor, chqCodigoCompensacao, chqC1, chqC2, chqC3, chqSerie, chqContaCorrente, chqNomeEmissor, chqCPFCNPJEmissor, chqRgIE, chqTelefoneUsuario, chqClienteDesde, chqNfe, staCheCod, chqCmc7);
                            _appCheque.IncluirSemRegistroDeEntrada(_cheque);
                        }
                    }
                }

                // Runs when the last installment was a receivable or none were processed, and
                // repeats the call made before movements with the same account and date.
                if (houveSaidaDeDinheiroVistaAVista == 0)
                {
                    _appcc.removerSaldoContaCorrente((long)dadosParcelas.ctc_id, dataPagamentoRecebimento);
                }
                // Commits everything written so far before any status is changed. The status loop
                // below runs after this point.
                unitOfWork.Commit();
                // verifica se a parcela foi totalmente paga, e atualiza o staus da mesma
                foreach (var p in parcelasProcessadas)
                {
                    // The remaining balance comes from a query on a new context outside the unit
                    // of work, and it sees the data just committed.
                    var par = _iParcela.BuscarPorId((long)p.prc_id);
                    Data.Repositories.RepositoryBase<ValorTotalDTO> _valorTotalDTO = new Data.Repositories.RepositoryBase<ValorTotalDTO>(new MelbeTro.Data.Context.MelbeTroContext());
                    string comandoSaldoParcela = "select (Parcela.prc_valor-F_ValorPagoParcela(" + par.prc_id + ")) as ValorTotal from parcela where prc_id =" + par.prc_id;
                    decimal? ValorTotalCalculo = _valorTotalDTO.ComandoSql(comandoSaldoParcela).First().ValorTotal;
                    // Only an exact zero balance marks the installment as settled. Any other
                    // result, including negative or null, marks it as partially paid.
                    if (ValorTotalCalculo == 0)
                    {
                        _parcela.EditarStatusParcela(par.prc_id, StatusParcela.Liquidada);
                    }
                    else
                    {
                        _parcela.EditarStatusParcela(par.prc_id, StatusParcela.PagamentoParcial);
                    }
                }

                // The method never returns false: it either returns true or throws.
                return true;
            }
            catch (Exception _ex)
            {
                // Any failure, from a cast on the dynamic payload to a repository error, rolls
                // back the unit of work and is rethrown to the caller.
                unitOfWork.Rollback();
                throw _ex;
            }
        }

        #endregion
    }
}
