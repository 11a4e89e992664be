/*
 * Records a receivable installment paid at the point of sale inside one unit of work. The
 * installment is taken from the payload id or, failing that, looked up by its barcode. When the
 * payload asks for an entry, a checking-account movement is inserted. The installment status is
 * then updated and everything is committed together. On any exception the unit of work is rolled
 * back and the exception is thrown again.
 */
using System;
using System.Linq.Expressions;

using MelbeTro.Data.UoW;
using MelbeTro.Domain.Interfaces.Repositories;
using MelbeTro.Domain.Interfaces.Application;
using MelbeTro.Domain.Entities;
using MelbeTro.Domain.ValueObjects;
using MelbeTro.Data.Repositories;
using MelbeTro.Helpers;
using MelbeTro.Domain.Enuns;
using System.Net.Http;
using System.Transactions;

using MelbeTro.Domain.Interfaces;
using MelbeTro.Agents;
using Microsoft.SqlServer.Server;
using FormaPagamento = MelbeTro.Domain.Entities.FormaPagamento;

namespace MelbeTro.Application
{
    public partial class ContasPagarReceberAppService : EntidadeDownloadAppService, IContasPagarReceberAppService
    {
        #region [RECEBIMENTO DE CONTAS POR PARCELAS VIA PDV]
        /// <summary>
        /// The parcela argument is dynamic, so every member access and cast is resolved at run
        /// time. A missing member or a null cast to a non-nullable type fails there rather than at
        /// compile time. The return value is the new movement, or null when no entry was requested.
        /// </summary>
        public MovimentoContaCorrente RecebimentoParcelasPDV(long codigoLocal, dynamic parcela)
        {
            using (UnitOfWork uow = new UnitOfWork())
            {

                try
                {
                    // All repositories, and the ParcelaAppService created later, are built on
                    // uow.contexto. Because they share it, the movement insert and the status
                    // change fall under the same Commit or Rollback.
                    ParcelaRepository parcelasRepository = new ParcelaRepository(uow.contexto);
                    FormaPagamentoRepository FormaPagamentoRepository = new FormaPagamentoRepository(uow.contexto);
                    ContaPagarReceberRepository ContaPagarReceberRepository = new ContaPagarReceberRepository(uow.contexto);
                    MovimentoContaCorrenteRepository mccRepository = new MovimentoContaCorrenteRepository(uow.contexto);
                    var datapag = DataHelpers.RetornaDataComHoraAtual(Convert.ToString(parcela.dataPagamentoRecebimento));
                    long? cod = parcela.prc_id;
                    long? fpg = parcela.fpg_id;
                    long? cpg = parcela.cpg_id;
                    long? ntf = parcela.ntf_id;
                    if (fpg != null)
                    {
                        FormaPagamento formapag = FormaPagamentoRepository.BuscarPorId((long)fpg);
                        if (formapag != null)
                        {
                            // For payment methods whose fpg_tipopagamento is 16, 17, 18 or 20, the
                            // method's own ctc_id overwrites the account sent in the payload. The
                            // movement is later created against that account.
                            if ((formapag.fpg_tipopagamento == 20) || (formapag.fpg_tipopagamento == 17) || (formapag.fpg_tipopagamento == 16) || (formapag.fpg_tipopagamento == 18))
                            {
                                parcela.ctc_id = formapag.ctc_id;
                            }
                        }
                    }
                    // An empty barcode string is treated the same as a null one, leaving
                    // codigoBarras null.
                    string codigoBarras = null;
                    if ((string)parcela.prc_codigobarras != null)
                    {
                        if ((string)parcela.prc_codigobarras != "")
                        {
                            codigoBarras = (string)parcela.prc_codigobarras;
                        }
                    }

                    // An id of 0 counts as absent. For example, prc_id = 0 with a barcode makes
                    // the installment's own id become cod.
                    if ((cod == 0) || (cod == null))
                    {
                        Parcela par = parcelasRepository.Buscar(p => p.prc_codigobarras.Equals(codigoBarras));
                        if (par != null)
                        {
                            cod = par.prc_id;
                            // The note id is taken from the installment's parent account,
                            // replacing any ntf_id that came in the payload.
                            ntf = ContaPagarReceberRepository.Buscar(c => c.cpr_id == par.cpr_id).ntf_id;
                        }
                        else
                        {
                            // Because this is thrown inside the try, the catch rolls the unit of
                            // work back before the exception leaves the method.
                            throw new Exception("Parcela não encontrada");
                        }
                    }


                    MovimentoContaCorrente novoMCC = null;
                    // gerarEntrada must be a boolean in the payload. When it is false, no movement
                    // is created and the method returns null after updating the status.
                    if ((bool)parcela.gerarEntrada)
                    {
                        var idContaCorrente = (long?)parcela.ctc_id;
                        var local = codigoLocal;
                        var idContaGerencial = (long?)parcela.ctg_id;
                        int? idTipoDocumento = null;
                        // pes_id must hold a value, since it is cast to a non-nullable long before
                        // being widened.
                        long? pessoa = (long)parcela.pes_id;
                        var idParcela = cod;
                        var dataHora = (DateTime)parcela.dataPagamentoRecebimento;
                        var valor = (decimal)parcela.mcc_valor;
                        var juros = (decimal?)parcela.mcc_valorjuros;
                        decimal? valorMulta = null;
                        var desconto = (decimal?)parcela.mcc_valordesconto;
                        var complemento = "Recebimento de Parcelas via PDV";
                        TipoMovimentacaoFinanceira entradaSaida = TipoMovimentacaoFinanceira.Entrada;
                        bool conciliado = false;
                        var numeroDocumento = (string)parcela.cpr_numerodocumento;
                        var idNotaFiscal = ntf;
                        var transferencia = (long?)null;
                        var idNotaFormaPagamento = (long?)null;
                        bool? quitadoAntecipacao = false;
                        var historico = (long?)null;
                        var partida = (long?)null;
                        var formaPagamento = fpg;
                        var condicaoPagamento = cpg;
                        var idOrdemCompra = (long?)null;
                        var idMovimentoAntecipacao = (long?)null;
                        var idMovimentoEstornado = (long?)null;
                        var naoMovimentaCaixa = false;
                        var idRecibo = (long?)null;
                        // The movement is always an unreconciled Entrada carrying the fixed PDV
                        // complement text. Value, interest and discount come from the payload;
                        // penalty, transfer, history and related-movement links are left null.
                        novoMCC = new MovimentoContaCorrente(idContaCorrente, local, idContaGerencial, idTipoDocumento, pessoa, idParcela, dataHora, valor, juros, valorMulta, desconto, complemento, entradaSaida, conciliado, numeroDocumento, idNotaFiscal, transferencia,
                        idNotaFormaPagamento, quitadoAntecipacao, historico, partida, formaPagamento, condicaoPagamento, idOrdemCompra, idMovimentoAntecipacao, idMovimentoEstornado, naoMovimentaCaixa, idRecibo);

                        mccRepository.Inserir(novoMCC);
                        mccRepository.Salvar();

                    }


                    // After the barcode step, cod is non-null whenever execution reaches here. The
                    // status written is whatever prc_status the caller sent, cast to
                    // StatusParcela.
                    if (cod != null)
                    {
                        ParcelaAppService Parcelaapp = new ParcelaAppService(uow.contexto);
                        Parcelaapp.EditarStatusParcela((long)cod, (StatusParcela)parcela.prc_status);
                    }

                    // Commit happens only after both the optional insert and the status update
                    // succeed, so a failure in either leaves neither applied.
                    uow.Commit();
                    return novoMCC;
                }
                catch (Exception e)
                {
                    uow.Rollback();
                    throw e;
                }
            };
        }

        #endregion

    }
}
